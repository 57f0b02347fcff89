/*
 * Saves the current match at many points: when a word is accepted, when play starts, before the
 * match finishes, on app focus, pause and quit, and on scene load. When a match completes, it
 * clears the save for the current mode. Handlers are attached in Start and detached in OnDestroy.
 * TrySave asks for a save only during a non-tutorial match that is Playing or Finishing, but it
 * flushes PlayerPrefs on every call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

class PersistenceController : MonoBehaviour
{
	void Start()
	{
		SingletonBehaviour<AlphaGame>.Instance.MatchCompleted += OnMatchCompleted;

		SingletonBehaviour<AlphaMatch>.Instance.OnWordAccepted += OnTurn;
		SingletonBehaviour<AlphaMatch>.Instance.StartedPlaying += TrySave;
		SingletonBehaviour<AlphaMatch>.Instance.OnPreFinishMatch += OnFinish;

		SceneManager.sceneLoaded += OnLevelLoaded;
	}

	void OnTurn(string word, int wordScore)
	{
		TrySave();
	}

	void OnFinish(GameObject match)
	{
		TrySave();
	}

	void OnMatchCompleted(int score, MatchRewardsCard.Reward reward, MatchRewardTier tier, AlphaMatchDefinition matchDef)
	{
		// Deleting the mode's key makes IsSaveGameAvailableForMenuMode report false, so a finished
		// match is not offered again.
		PersistenceService.Instance.ClearSaveGameForCurrentMatch();
	}

	void OnApplicationFocus(bool focusState)
	{
		TrySave();
	}

	void OnApplicationPause(bool pauseState)
	{
		TrySave();
	}

	void OnApplicationQuit()
	{
		TrySave();
	}

	void OnLevelLoaded(Scene scene, LoadSceneMode mode)
	{
		TrySave();
	}

	void OnDestroy()
	{
		// Detaches only from singletons that still exist, checked through HasInstance.
		SceneManager.sceneLoaded -= OnLevelLoaded;

		if (SingletonBehaviour<AlphaGame>.HasInstance)
		{
			SingletonBehaviour<AlphaGame>.Instance.MatchCompleted -= OnMatchCompleted;
		}

		if (SingletonBehaviour<AlphaMatch>.HasInstance)
		{
			SingletonBehaviour<AlphaMatch>.Instance.OnWordAccepted -= OnTurn;
			SingletonBehaviour<AlphaMatch>.Instance.StartedPlaying -= TrySave;
			SingletonBehaviour<AlphaMatch>.Instance.OnPreFinishMatch -= OnFinish;
		}
	}

	void TrySave()
	{
		if (SingletonBehaviour<AlphaMatch>.HasInstance)
		{
			if (SingletonBehaviour<AlphaMatch>.Instance.CurrentState ==
					AlphaMatch.State.Playing ||
			   SingletonBehaviour<AlphaMatch>.Instance.CurrentState ==
					AlphaMatch.State.Finishing)
			{
				if (!SingletonBehaviour<AlphaMatch>.Instance.MatchDefinition.IsTutorial)
				{
					PersistenceService.Instance.RequestSaveGame();
					MetaGameService.Instance.EnsureSavedNoCloud();
				}
			}
		}

		// This runs even when no match save was requested, so other pending prefs such as
		// "en-hash" are also written to disk.
		PlayerPrefs.Save();
	}
}

/*
 * Keeps one match save per menu mode in PlayerPrefs. On save, SaveGame subscribers fill a
 * WriteStore, and the JSON is compared with the last string. If it changed, it is encrypted,
 * stored as "<version><flag>,<hex>" under the mode's key, and a cloud upload is requested. On
 * load, it reads board.abd from persistent data if present (deleting it), or else the mode's key,
 * strips the header, and decrypts. It then hands a ReadStore to LoadGame subscribers and raises
 * LoadCompleted. Init must run first, or Instance is null.
 */
using System;
using System.IO;
using UnityEngine;

public class PersistenceService
{
	enum Security
	{
		Plaintext,
		Encrypted
	}

	/// <summary>
	/// Written as the first character, and OpenGameString reads only one character as the version,
	/// so it must stay a single digit.
	/// </summary>
	static readonly int s_saveVersion = 5;

	static PersistenceService s_singleton;
	/// <summary>
	/// Holds the last plaintext saved or loaded. Plaintext is compared because the random IV makes
	/// each encrypted form differ even for identical data.
	/// </summary>
	string lastGameString;
	string gameSaveFilePath;

	EncryptionService encrypter;

	public event Action<IPersistentStore> SaveGame;
	public event Action<IPersistentStore> LoadGame;
	public event Action LoadCompleted;

	public static void Init(string key)
	{
		s_singleton = new PersistenceService(key);
	}

	public static void Deinit()
	{
		s_singleton = null;
	}

	public static bool HasInstance
	{
		get { return s_singleton != null; }
	}

	public static PersistenceService Instance
	{
		get { return s_singleton; }
	}

	/// <summary>
	/// When false, WriteSaveGame skips the prefs write but still requests the cloud upload.
	/// </summary>
	bool isWritingEnabled = true;

	private PersistenceService(string key)
	{
		gameSaveFilePath = Path.Combine(Application.persistentDataPath, "board.abd");
		encrypter = new EncryptionService(key);
	}



	public void RequestSaveGame()
	{
		// If data is the same from last time, no need to encrypt.
		string newString = CreateGameString();
		// On the first call lastGameString is null, so any result is written.
		if (newString != lastGameString)
		{
			WriteSaveGame(newString);
			lastGameString = newString;
		}
	}

	public void ClearSaveGameForMenuMode(MenuMode modeToDelete)
	{
		PlayerPrefs.DeleteKey(GetPrefKeyForMenuMode(modeToDelete));
	}

	public void ClearSaveGameForCurrentMatch()
	{
		ClearSaveGameForMenuMode(SingletonBehaviour<AlphaMatch>.Instance.CurrentMatchMode);
	}

	public void ClearAllSaveGames()
	{
		foreach (MenuMode mode in Enum.GetValues(typeof(MenuMode)))
		{
			if (mode != MenuMode.None && mode != MenuMode.Invalid)
			{
				PlayerPrefs.DeleteKey(GetPrefKeyForMenuMode(mode));
			}
		}
	}

	public void RequestLoadGame()
	{
		string openedSave = OpenGameString();

		LoadGameString(openedSave);

		// Recording the loaded text lets an immediate save with unchanged state skip writing.
		lastGameString = openedSave;
	}

	public bool IsSaveGameAvailableForCurrentMatch
	{
		get { return IsSaveGameAvailableForMenuMode(SingletonBehaviour<AlphaMatch>.Instance.CurrentMatchMode); }
	}

	public bool IsSaveGameAvailableForMenuMode(MenuMode menu)
	{
		return PlayerPrefs.HasKey(GetPrefKeyForMenuMode(menu));
	}

	string CreateSaveFileContents(string gameString, Security saveSecurity)
	{
		string encryptedString = encrypter.Encrypt(gameString);
		string securityString = saveSecurity == Security.Encrypted ? "e" : "p";
		// Version 5 encrypted gives, for example, "5e," followed by the hex.
		return s_saveVersion.ToString() + securityString + "," + encryptedString;
	}

	private string OpenGameString(string versionedSave)
	{
		char firstChar = versionedSave[0];
		int saveVersion = char.IsNumber(firstChar) ? (int)char.GetNumericValue(firstChar) : -1;
		// Traces: "5e,AB…" gives version 5, skip 3, flag at index 1 = 'e', so the body is
		// decrypted. "1,AB…" skips 2 and is always decrypted. "0p…" skips 2 with flag index 0 and
		// is not decrypted. A non-digit first character gives -1, and the whole string is used as
		// is.
		int encryptionFlagExtra = saveVersion < 2 ? 2 : 3; // +1 for the encryption flag and +1 for the comma separator.

		int flagCharIndex = encryptionFlagExtra - 2;
		string goodPartOfString = saveVersion == -1 ? versionedSave : versionedSave.Substring(encryptionFlagExtra);

		bool isEncrypted = saveVersion == 1 || (saveVersion >= 2 && versionedSave[flagCharIndex] == 'e');
		return isEncrypted ? encrypter.Decrypt(goodPartOfString) : goodPartOfString;
	}

	string CreateGameString()
	{
		WriteStore writer = new WriteStore();
		if (SaveGame != null)
		{
			SaveGame(writer);
		}

		return writer.WriteToString();
	}

	void WriteSaveGame(string gameString)
	{
		// The handbrake skips both the prefs write and the cloud upload.
		if (SingletonBehaviour<AlphaGame>.Instance.IsHandbrakeEnabled) return;

		string saveString = CreateSaveFileContents(gameString, Security.Encrypted);

		if (isWritingEnabled)
		{
			PlayerPrefs.SetString(CurrentPrefKey, saveString);
		}
		SocialCloudSaveController.Log("CLOUD match asking for upload");
		SingletonBehaviour<AlphaGame>.Instance.socialCloudSaveController.SaveToCloud();
	}

	string OpenGameString()
	{
		if (File.Exists(gameSaveFilePath))
		{
			string gameString = File.ReadAllText(gameSaveFilePath);

			// The file is deleted once read, so later loads and saves use PlayerPrefs.
			File.Delete(gameSaveFilePath);

			return OpenGameString(gameString);
		}
		else
		{
			return OpenGameString(PlayerPrefs.GetString(CurrentPrefKey));
		}

	}

	private void LoadGameString(string gameString)
	{
		try
		{
			ReadStore reader = new ReadStore(gameString);

			// A JSON error in the ReadStore constructor lands in the catch below, as do exceptions
			// from handlers.
			if (LoadGame != null)
			{
				LoadGame(reader);
			}

			if (LoadCompleted != null)
			{
				LoadCompleted();
			}
		}
		catch (Exception e)
		{
			SingletonBehaviour<AlphaGame>.Instance.Raygunner.LogError("couldn't parse savegame", e.ToString());
			Debug.LogWarning(gameString);

			// Removing the broken save keeps it from being loaded again before returning to the
			// menu.
			ClearSaveGameForCurrentMatch();

			SingletonBehaviour<AlphaGame>.Instance.QuitToMenu(AlphaGame.QuitFlag.CorruptedMatch);
		}
	}

	string CurrentPrefKey
	{
		get { return GetPrefKeyForMenuMode(SingletonBehaviour<AlphaMatch>.Instance.CurrentMatchMode); }
	}

	/// <summary>
	/// Each saveable mode has its own key; any other mode gets null.
	/// </summary>
	string GetPrefKeyForMenuMode(MenuMode modeSave)
	{
		switch (modeSave)
		{
			case MenuMode.Offline:
				return "offlinebearbrain";

			case MenuMode.Chapter:
				return "bearbrain";

			case MenuMode.Competitive:
				return "ps-fadecurtain";

			case MenuMode.Special:
				return "bearintenstines";

			case MenuMode.Treasure:
				return "ps-cloud";

		}
		return null;
	}
}

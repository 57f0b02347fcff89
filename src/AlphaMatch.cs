using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The running match. The board that finds and scores words is not part of these scripts, so a
/// word comes in with its score.
/// </summary>
public class AlphaMatch : SingletonBehaviour< AlphaMatch >
{
	public enum State
	{
		Idle,
		Playing,
		Finishing
	}

	public State CurrentState { get; set; }
	public AlphaMatchDefinition MatchDefinition { get; private set; }
	public MenuMode CurrentMatchMode { get; private set; }
	public string LongestWord { get { return longestWord; } }

	public event Action< string, int > OnWordAccepted;
	public event Action StartedPlaying;
	public event Action< GameObject > OnPreFinishMatch;

	List< string > words = new List< string >();
	string longestWord;
	int letterScore;

	void Start()
	{
		PersistenceService.Instance.SaveGame += Convert;
		PersistenceService.Instance.LoadGame += Convert;
	}

	/// <summary>
	/// Starts the mode's match, or the named one, resuming its save where there is one.
	/// </summary>
	public void StartMatch( string modeName, string matchID = null )
	{
		CurrentMatchMode = MenuModeUtils.FromString( modeName );
		MatchDefinition = AlphaMatchDefinition.Find( CurrentMatchMode, matchID );
		words = new List< string >();
		longestWord = null;
		letterScore = 0;
		CurrentState = State.Playing;
		Debug.Log( "Started match " + MatchDefinition.ID + " in mode " + CurrentMatchMode );

		bool hasBoardFile = File.Exists( Path.Combine( Application.persistentDataPath, "board.abd" ) );
		if ( hasBoardFile || PersistenceService.Instance.IsSaveGameAvailableForCurrentMatch )
		{
			PersistenceService.Instance.RequestLoadGame();
			// A save that could not be read has quit to the menu.
			if ( CurrentState != State.Playing ) return;
			Debug.Log( "Resumed " + string.Join( " ", words ) + " for " + letterScore + " points" );
		}

		if ( StartedPlaying != null ) StartedPlaying();
	}

	public void AcceptWord( string word, int score )
	{
		if ( CurrentState != State.Playing ) return;

		words.Add( word );
		letterScore += score;
		if ( longestWord == null || word.Length > longestWord.Length ) longestWord = word;

		if ( OnWordAccepted != null ) OnWordAccepted( word, score );
	}

	/// <summary>
	/// Completes the match; the game then goes back to the menu.
	/// </summary>
	public void QuitMatch()
	{
		SingletonBehaviour< AlphaGame >.Instance.CompleteMatch( letterScore, null, MatchRewardTier.None, MatchDefinition );
	}

	void Convert( IPersistentStore store )
	{
		store.Convert( "words", ref words );
		store.Convert( "longestWord", ref longestWord );
		store.Convert( "letterScore", ref letterScore );
	}
}

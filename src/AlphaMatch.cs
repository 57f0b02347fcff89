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
	public GameObject scoreScreen;

	public event Action< string, int > OnWordAccepted;
	public event Action StartedPlaying;
	public event Action< GameObject > OnPreFinishMatch;

	List< string > words = new List< string >();
	string longestWord;
	int letterScore;
	Dictionary< string, int > bearContributions = new Dictionary< string, int >();
	int bearsScore;
	MatchRewardsCard.Reward reward;
	MatchRewardTier rewardTier;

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
		letterScore = bearsScore = 0;
		bearContributions = new Dictionary< string, int >();
		reward = null;
		rewardTier = MatchRewardTier.None;
		CurrentState = State.Playing;
		Debug.Log( "Started match " + MatchDefinition.ID + " in mode " + CurrentMatchMode );

		// The last match end hid the board and the match UI behind the menu background.
		var game = SingletonBehaviour< AlphaGame >.Instance;
		for ( int i = 0; i < game.boardElements.transform.childCount; i++ )
			game.boardElements.transform.GetChild( i ).gameObject.SetActive( true );
		scoreScreen.GetComponent< ScoreUI >().matchUI.SetActive( true );
		game.menuBg.gameObject.SetActive( false );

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
	/// Records points that a bear's modifier added to the letter score.
	/// </summary>
	public void AddBearContribution( string modifierName, int points )
	{
		int earlier;
		bearContributions.TryGetValue( modifierName, out earlier );
		bearContributions[ modifierName ] = earlier + points;
	}

	/// <summary>
	/// Ends play: the reward is the highest threshold the total reaches, and the score screen
	/// takes over.
	/// </summary>
	public void FinishMatch( int bearsScore )
	{
		if ( CurrentState != State.Playing ) return;

		CurrentState = State.Finishing;
		this.bearsScore = bearsScore;
		if ( OnPreFinishMatch != null ) OnPreFinishMatch( gameObject );

		var reached = Array.FindLast( MatchDefinition.Rewards, threshold => threshold.Score <= letterScore + bearsScore );
		reward = reached == null ? null : reached.Reward;
		rewardTier = reached == null ? MatchRewardTier.None : reached.Tier;

		StartCoroutine( scoreScreen.GetComponent< ScoreUI >().RefreshText( reward, letterScore, bearsScore, bearContributions, rewardTier ) );
	}

	/// <summary>
	/// Completes the match; the game then goes back to the menu.
	/// </summary>
	public void QuitMatch()
	{
		SingletonBehaviour< AlphaGame >.Instance.CompleteMatch( letterScore + bearsScore, reward, rewardTier, MatchDefinition );
	}

	void Convert( IPersistentStore store )
	{
		store.Convert( "words", ref words );
		store.Convert( "longestWord", ref longestWord );
		store.Convert( "letterScore", ref letterScore );
		store.Convert( "bears", ref bearContributions );
	}
}

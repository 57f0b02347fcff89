/*
 * Plays matches through console commands and checks the end-of-match screens. Finish starts a
 * match, asserts the gameplay UI is up, accepts one word, adds bear contributions, finishes the
 * match and runs 400 frames. Tests then read texts, alphas and visibility of named objects, and
 * press Continue to reach either the menu or the match kind's reward screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchEndTests : GameTest
{
	static string TextOf( string objectName ) { return Get<Text>( objectName ).text; }

	static bool Shown( string objectName ) { return Host.Find( objectName ).activeInHierarchy; }

	static void Finish( string start, int letterScore, int bearsScore, params string[] bears )
	{
		Host.Run( "call Match StartMatch " + start );
		Assert.True( Shown( "Tile" ) && Shown( "MatchUI" ) && !Shown( "MenuBG" ) );
		Host.Run( "call Match AcceptWord grizzly " + letterScore );
		foreach ( var bear in bears ) Host.Run( "call Match AddBearContribution " + bear );
		Host.Run( "call Match FinishMatch " + bearsScore );
		// The tests read final values only after these 400 frames have run.
		Host.Frames( 400 );
	}

	[Fact]
	public void ScoreScreenShowsRowsBarAndHighScore()
	{
		Start();
		Finish( "Chapter", 120, 15, "polar 20", "panda 10" );
		Assert.Equal( 0f, Get<CanvasGroup>( "Curtain" ).alpha );
		Assert.False( Shown( "Tile" ) || Shown( "MatchUI" ) );
		Assert.True( Shown( "MenuBG" ) );
		Assert.Equal( "\"GRIZZLY\"", TextOf( "LongestWordValue" ) );
		Assert.Equal( "90", TextOf( "LetterScoreValue" ) );
		var rows = Host.Find( "BearRows" ).transform;
		Assert.Equal( "BearRow", rows.GetChild( 0 ).name );
		Assert.Equal( "Polar Bear", rows.GetChild( 0 ).GetComponentInChildren<Text>().text );
		Assert.Equal( "Panda", rows.GetChild( 1 ).GetComponentInChildren<Text>().text );
		Assert.Equal( 1f, rows.GetChild( 1 ).GetComponent<CanvasGroup>().alpha );
		// The expected 135 equals the shown letter score 90 plus the finish score 15 plus the bear
		// contributions 20 and 10.
		Assert.Equal( "135pts", TextOf( "TotalScore" ) );
		Assert.True( Get<Button>( "Continue" ).interactable );
		Assert.Equal( 1f, Get<CanvasGroup>( "Continue" ).alpha );
		Assert.True( Shown( "HighScore" ) );

		Host.Run( "call ScoreScreen OnContinue" );
		Host.Frames( 60 );
		Host.Run( "call EggRewardScreen(Clone) OnContinue" );
		// An Offline match with no bears still leaves one BearRow child, but it is hidden.
		Finish( "Offline", 60, 0 );
		Assert.Equal( 1, rows.childCount );
		Assert.False( Shown( "BearRow" ) );

		// A later match lays out only its own bears, and its bar and continue button come back.
		Host.Run( "call ScoreScreen OnContinue" );
		Finish( "Chapter", 30, 0, "polar 7" );
		// A score of 30 stays below the earlier 135, and the high score badge is expected to be
		// hidden.
		Assert.False( Shown( "HighScore" ) );
		Assert.Equal( 1, rows.childCount );
		Assert.True( Shown( "BearRow" ) );
		// The third Text under the row holds the points, here 7 from "polar 7".
		Assert.Equal( "7pts", rows.GetChild( 0 ).GetComponentsInChildren<Text>()[ 2 ].text );
		Assert.True( Shown( "RewardBar" ) );
		Assert.True( Get<Button>( "Continue" ).interactable );
		Assert.Equal( 1f, Get<CanvasGroup>( "Continue" ).alpha );
	}

	[Fact]
	public void WithoutRewardsTotalIsPlainAndContinueQuits()
	{
		Start();
		Host.Run( "call Match StartMatch Offline" );
		Host.Run( "call Match FinishMatch 5" );
		Host.Frames( 30 );
		// After 30 frames the continue button is still faded out, and it becomes interactable only
		// once the remaining 370 frames have run.
		Assert.Equal( 0f, Get<CanvasGroup>( "Continue" ).alpha );
		Host.Frames( 370 );
		Assert.Equal( "5pts", TextOf( "TotalScore" ) );
		Assert.False( Shown( "RewardBar" ) );
		Assert.True( Get<Button>( "Continue" ).interactable );

		// With no reward screen, Continue returns the match to Idle and logs the quit reason
		// MatchCompleted.
		Host.Run( "call ScoreScreen OnContinue" );
		Assert.Equal( AlphaMatch.State.Idle, AlphaMatch.Instance.CurrentState );
		Assert.False( Shown( "ScoreScreen" ) );
		Assert.Contains( "Quit to menu: MatchCompleted", Logs );
	}

	[Theory]
	[InlineData( "Chapter", "EggRewardScreen", "Silver: 25 coins" )]
	[InlineData( "Competitive", "CompetitiveRewardScreen", "None" )]
	[InlineData( "Competitive duel-response", "ResponseRewardScreen", "None" )]
	public void ContinueShowsTheMatchKindsRewardScreen( string start, string screen, string won )
	{
		Start();
		Finish( start, 120, 0 );
		Host.Run( "call ScoreScreen OnContinue" );
		Host.Frames( 5 );
		// The egg sound has not started 5 frames after Continue. By 65 frames the score panel is
		// gone, the reward screen is fully shown and the sound plays.
		Assert.False( Get<AudioSource>( "EggAwarded" ).isPlaying );
		Host.Frames( 60 );
		Assert.False( Shown( "ScorePanel" ) );
		Assert.Equal( won, Host.Find( screen + "(Clone)" ).GetComponentInChildren<Text>().text );
		Assert.Equal( 1f, Get<CanvasGroup>( screen + "(Clone)" ).alpha );
		Assert.True( Get<AudioSource>( "EggAwarded" ).isPlaying );

		Host.Run( "call " + screen + "(Clone) OnContinue" );
		Assert.Equal( AlphaMatch.State.Idle, AlphaMatch.Instance.CurrentState );
		// A following Offline match shows the score panel again and leaves no reward screen root
		// on ScoreUI.
		Finish( "Offline", 10, 0 );
		Assert.True( Shown( "ScorePanel" ) );
		Assert.True( Get<ScoreUI>( "ScoreScreen" ).rewardScreenRoot == null );
	}
}

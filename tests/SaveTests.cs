/*
 * Exercises match saving and the PlayFab backend. Play starts a match in a named mode and accepts
 * each word with its length as the score. Tests then inspect PlayerPrefs keys, a board file in the
 * data folder, log lines and PersistenceService queries to check what is saved, uploaded, resumed
 * and cleared.
 */
using System.Collections.Generic;
using System.IO;
using PlayFab;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	AlphaMatch Match { get { return AlphaMatch.Instance; } }

	/// <summary>
	/// Counts upload requests by their exact log line, so Logs must be cleared to count from a
	/// given point.
	/// </summary>
	int Uploads { get { return Logs.FindAll( l => l == "CLOUD match asking for upload" ).Count; } }

	void Play( string mode, params string[] words )
	{
		Host.Run( "call Match StartMatch " + mode );
		foreach ( var word in words ) Host.Run( "call Match AcceptWord " + word + " " + word.Length );
	}

	[Fact]
	public void AcceptedWordIsSavedEncryptedAndUploaded()
	{
		Start();
		Play( "Chapter", "bear" );
		// The saved value must start with this prefix and must not show the word in plain text.
		Assert.StartsWith( "5e,", PlayerPrefs.GetString( "bearbrain" ) );
		Assert.DoesNotContain( "bear", PlayerPrefs.GetString( "bearbrain" ) );
		// Starting the match and accepting one word give two upload requests.
		Assert.Equal( 2, Uploads );
		Host.Frames( 3 );
		Assert.Contains( Logs, l => l.StartsWith( "Playfab.Login: logged user " + AlphaGame.Instance.Info.OriginalUserID ) );
		Assert.Contains( "CLOUD upload done", Logs );
	}

	[Fact]
	public void UnchangedMatchTutorialAndHandbrakeWriteNothing()
	{
		Start();
		Play( "Offline", "cub" );
		// The key is deleted first so that any write from pausing, or from a word accepted while
		// the handbrake is on, would show up.
		PlayerPrefs.DeleteKey( "offlinebearbrain" );
		Host.Run( "pause on" );
		Assert.False( PlayerPrefs.HasKey( "offlinebearbrain" ) );

		AlphaGame.Instance.IsHandbrakeEnabled = true;
		Match.AcceptWord( "paw", 3 );
		Assert.False( PlayerPrefs.HasKey( "offlinebearbrain" ) );

		AlphaGame.Instance.IsHandbrakeEnabled = false;
		Logs.Clear();
		// Mode None opens a tutorial match, which is expected to request no upload.
		Play( "None", "honey" );
		Assert.True( Match.MatchDefinition.IsTutorial );
		Assert.Equal( 0, Uploads );
	}

	[Fact]
	public void SavedMatchResumesInANewRun()
	{
		Start();
		Play( "Chapter", "cat", "grizzly", "o'clock" );
		// Restarting with keepData reuses the saved prefs, so the next Chapter match resumes at 3
		// + 7 + 7 = 17 points, and grizzly stays longest although o'clock also has 7 characters.
		Start( keepData: true );
		Play( "Chapter" );
		Assert.Equal( "grizzly", Match.LongestWord );
		Assert.Contains( "Resumed cat grizzly o'clock for 17 points", Logs );
	}

	[Theory]
	[InlineData( "5p,{\"longestWord\":\"kodiak\"}" )]
	[InlineData( "{\"longestWord\":\"kodiak\"}" )]
	[InlineData( "0p{\"longestWord\":\"kodiak\"}" )]
	public void BoardFileIsReadOnceBeforePrefs( string save )
	{
		Start();
		// Each form of board.abd must load the same longestWord, be deleted once read and leave a
		// Special save available.
		File.WriteAllText( Path.Combine( DataPath, "board.abd" ), save );
		Play( "Special" );
		Assert.Equal( "kodiak", Match.LongestWord );
		Assert.False( File.Exists( Path.Combine( DataPath, "board.abd" ) ) );
		Assert.True( PersistenceService.Instance.IsSaveGameAvailableForMenuMode( MenuMode.Special ) );
	}

	[Fact]
	public void UnreadableSaveIsReportedClearedAndQuits()
	{
		Start();
		// ps-cloud holds text that cannot be parsed, so the match is expected to log it, drop the
		// Treasure save and quit as CorruptedMatch.
		PlayerPrefs.SetString( "ps-cloud", "5p,not a save" );
		Play( "Treasure" );
		Assert.Contains( Logs, l => l.StartsWith( "couldn't parse savegame" ) );
		Assert.False( PersistenceService.Instance.IsSaveGameAvailableForMenuMode( MenuMode.Treasure ) );
		Assert.Equal( AlphaMatch.State.Idle, Match.CurrentState );
		Assert.Contains( "Quit to menu: CorruptedMatch", Logs );
	}

	[Fact]
	public void SavesAreCleared()
	{
		Start();
		Play( "Chapter", "den" );
		Play( "Competitive", "fur" );
		// Quitting removes only the Competitive save, and the Chapter save remains until
		// ClearAllSaveGames.
		Host.Run( "call Match QuitMatch" );
		Assert.False( PersistenceService.Instance.IsSaveGameAvailableForMenuMode( MenuMode.Competitive ) );
		Assert.True( PersistenceService.Instance.IsSaveGameAvailableForMenuMode( MenuMode.Chapter ) );
		Play( "Offline", "den" );
		PersistenceService.Instance.ClearSaveGameForMenuMode( MenuMode.Offline );
		Assert.False( PersistenceService.Instance.IsSaveGameAvailableForMenuMode( MenuMode.Offline ) );
		PersistenceService.Instance.ClearAllSaveGames();
		Assert.False( PersistenceService.Instance.IsSaveGameAvailableForMenuMode( MenuMode.Chapter ) );
	}

	[Fact]
	public void ModeNamesIgnoreCaseAndUnknownGivesNone()
	{
		Assert.Equal( MenuMode.Treasure, MenuModeUtils.FromString( "treasure" ) );
		Assert.Equal( MenuMode.None, MenuModeUtils.FromString( "Bogus" ) );
	}

	[Fact]
	public void BackendUserDataAndCloudScript()
	{
		Start();
		var playfab = new PlayfabMediator();
		string downloaded = null;
		playfab.UserData_Download( "k", v => downloaded = v );
		Host.Frames( 2 );
		Assert.Contains( Logs, l => l.StartsWith( "Playfab Error: NotAuthenticated" ) );

		// Registers a local script that doubles n by string concatenation, so "4" gives "44".
		PlayFabClientAPI.RegisterCloudScript( "double", args => new Dictionary<string, string> { { "n", args[ "n" ] + args[ "n" ] } } );
		Dictionary<string, string> scriptResult = null;
		playfab.Login( "tester" );
		Host.Frames( 2 );
		playfab.UserData_Upload( "k", "honey" );
		playfab.RunCloudScript( "double", new Dictionary<string, string> { { "n", "4" } }, r => scriptResult = r );
		playfab.RunCloudScript( "missing", null, r => scriptResult = null );
		Host.Frames( 2 );
		playfab.UserData_Download( "k", v => downloaded = v );
		Host.Frames( 2 );
		Assert.Equal( "honey", downloaded );
		Assert.Equal( "44", scriptResult[ "n" ] );
		Assert.Contains( Logs, l => l.StartsWith( "Playfab Error: CloudScriptNotFound" ) );

		playfab.UserData_Remove( "k" );
		Host.Frames( 2 );
		// This callback would reset downloaded to null, so the value still being "honey" shows it
		// did not run for the removed key, which is logged instead.
		playfab.UserData_Download( "k", v => downloaded = null );
		Host.Frames( 2 );
		Assert.Equal( "honey", downloaded );
		Assert.Contains( "Playfab.UserData_Download: Requested data for key k didn't exist", Logs );
	}
}

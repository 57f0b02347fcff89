/*
 * Gives each test a freshly built scene. Start resets the engine and the FacebookMediator
 * singleton, points persistent data at a new temp folder, or at the last one when keepData is set,
 * then builds the scene and runs frames. Helpers then poll frames, find components, and read
 * stored purchases and coins back from saved JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>Starts the example's scene on a clean engine and a new data folder.</summary>
public abstract class GameTest
{
	/// <summary>
	/// Filled by the static constructor's handler and shared by every test, and Start clears it, so
	/// the tests must run one at a time.
	/// </summary>
	protected static readonly List<string> Logs = new List<string>();
	protected string DataPath;

	static GameTest()
	{
		Application.logMessageReceived += ( text, stack, type ) => Logs.Add( text );
	}

	protected void Start( RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool keepData = false, int frames = 3 )
	{
		Engine.Reset();
		typeof( FacebookMediator ).GetField( "_instance", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
		Logs.Clear();
		// A keepData run reuses the previous folder, so saved prefs and files survive as they
		// would when the app restarts.
		if ( !keepData ) DataPath = Path.Combine( Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString( "N" ) );
		Directory.CreateDirectory( DataPath );
		Application.persistentDataPath = DataPath;
		Application.platform = platform;
		Screen.width = 1080;
		Screen.height = 1920;
		GameScene.Build();
		Host.Frames( frames );
	}

	/// <summary>Runs frames until done, waiting a little between them for real requests.</summary>
	protected static void RunUntil( Func<bool> done )
	{
		// Polls at most 3000 frames, sleeping 10 ms after each, then fails the test if done is
		// still false.
		for ( int i = 0; i < 3000 && !done(); i++ )
		{
			Engine.Frame();
			Thread.Sleep( 10 );
		}
		Assert.True( done() );
	}

	protected static T Get<T>( string objectName )
	{
		return Host.Find( objectName ).GetComponent<T>();
	}

	protected static List<UnverifiedPurchase> Stored
	{
		get { return JsonMapper.ToObject<List<UnverifiedPurchase>>( PlayerPrefs.GetString( "store-unverified-transactions", "[]" ) ); }
	}

	protected static int Coins
	{
		get { return JsonMapper.ToObject<MetaGameService.State>( MetaGameService.Instance.StateJson ).Coins; }
	}
}

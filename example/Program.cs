// The example host: does the engine's part for the game's scripts. It builds the scene, then reads
// commands (see README) and runs them until `quit` or the end of input.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main( string[] args )
	{
		for ( int i = 0; i + 1 < args.Length; i += 2 )
		{
			if ( args[ i ] == "--platform" ) Application.platform = Enum.Parse<RuntimePlatform>( args[ i + 1 ] );
			else if ( args[ i ] == "--data" ) Application.persistentDataPath = Path.GetFullPath( args[ i + 1 ] );
		}
		Console.WriteLine( "platform " + Application.platform + ", data " + Application.persistentDataPath );
		GameScene.Build();

		string line;
		while ( ( line = Console.ReadLine() ) != null && Host.Run( line ) )
		{
		}
	}
}

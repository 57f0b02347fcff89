// Stand-in for the Unity engine's PlayerPrefs: string preferences kept in a file under
// Application.persistentDataPath, written on Save.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine( Application.persistentDataPath, "PlayerPrefs.json" ); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				// Changing Application.persistentDataPath, which Unity does not allow, makes the
				// next access reload from the new path and drops keys that were not saved.
				if ( prefs == null || loadedFrom != FilePath )
				{
					loadedFrom = FilePath;
					prefs = File.Exists( FilePath )
						? JsonSerializer.Deserialize<Dictionary<string, string>>( File.ReadAllText( FilePath ) )
						: new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		internal static void Unload() { prefs = null; }

		public static string GetString( string key, string defaultValue = "" )
		{
			return key != null && Prefs.TryGetValue( key, out var value ) ? value : defaultValue;
		}

		public static void SetString( string key, string value )
		{
			if ( key != null ) Prefs[ key ] = value;
		}

		public static bool HasKey( string key ) { return key != null && Prefs.ContainsKey( key ); }

		public static void DeleteKey( string key )
		{
			if ( key != null ) Prefs.Remove( key );
		}

		public static void Save()
		{
			Directory.CreateDirectory( Application.persistentDataPath );
			File.WriteAllText( FilePath, JsonSerializer.Serialize( Prefs ) );
		}
	}
}

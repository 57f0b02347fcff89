// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): kept
// through PlayerPrefs, unobscured.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static void SetString( string key, string value ) { PlayerPrefs.SetString( key, value ); }

		public static string GetString( string key, string defaultValue ) { return PlayerPrefs.GetString( key, defaultValue ); }

		public static void Save() { PlayerPrefs.Save(); }
	}
}

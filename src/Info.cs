using System;
using UnityEngine;

/// <summary>
/// What the game knows of this device.
/// </summary>
public class Info {

  private static readonly string s_originalUserIDPref = "original-user-id";

  /// <summary>
  /// Made once per device and kept in PlayerPrefs.
  /// </summary>
  public string OriginalUserID {
    get {
      if( !PlayerPrefs.HasKey( s_originalUserIDPref ) ) {
        PlayerPrefs.SetString( s_originalUserIDPref, Guid.NewGuid().ToString( "N" ) );
        PlayerPrefs.Save();
      }
      return PlayerPrefs.GetString( s_originalUserIDPref );
    }
  }
}

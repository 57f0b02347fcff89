/*
 * Keeps the player's coins, ad removal and per-match best scores as one JSON string in
 * PlayerPrefs. Every change is a Load, modify, Store round trip, and Load parses the string afresh
 * each time.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The player's state outside matches, kept as one JSON value in PlayerPrefs.
/// </summary>
public class MetaGameService {

  private static readonly string s_statePref = "meta-state";
  private static MetaGameService s_instance;

  public static MetaGameService Instance {
    get {
      if( s_instance == null ) {
        s_instance = new MetaGameService();
      }
      return s_instance;
    }
  }

  public class State {
    public int Coins;
    public bool RemovedAds;
    public Dictionary<string, int> HighScores = new Dictionary<string, int>();
  }

  public LocalLeaderboards LocalLeaderboards = new LocalLeaderboards();

  public string StateJson {
    // The default is "{}", so before any Store the state parses to zero coins, ads not removed and
    // no high scores.
    get { return PlayerPrefs.GetString( s_statePref, "{}" ); }
  }

  public bool GetIAPRemovedAds() {
    return Load().RemovedAds;
  }

  public void SetIAPRemovedAds() {
    State state = Load();
    state.RemovedAds = true;
    Store( state );
    Debug.Log( "Ads removed" );
  }

  public void TrackCoinsPurchasedWithIAP( int coins ) {
    State state = Load();
    state.Coins += coins;
    Store( state );
    Debug.Log( "Bought " + coins + " coins, the player has " + state.Coins );
  }

  public void EnsureSavedNoCloud() {
    PlayerPrefs.Save();
  }

  internal State Load() {
    return JsonMapper.ToObject<State>( StateJson );
  }

  /// <summary>
  /// This only sets the pref. It reaches disk on PlayerPrefs.Save, as EnsureSavedNoCloud calls it.
  /// </summary>
  internal void Store( State state ) {
    PlayerPrefs.SetString( s_statePref, JsonMapper.ToJson( state ) );
  }
}

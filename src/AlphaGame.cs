/*
 * Holds the game's shared services and scene references, raises ResolutionChanged when the screen
 * size changes, and ends matches. CompleteMatch records the score in the local leaderboard, raises
 * MatchCompleted, then QuitToMenu resets the match and score screen before requesting the menu
 * background. LowerCurtain adds a down request and waits for the curtain to cover the screen.
 * Start needs IAP_Managing assigned beforehand.
 */
using System;
using System.Collections;
using UnityEngine;

public class AlphaGame : SingletonBehaviour<AlphaGame> {

  public enum QuitFlag {
    MatchCompleted,
    CorruptedMatch,
  }

  public AlphaBearStoreAssets storeAssets = new AlphaBearStoreAssets();
  public IAP_Manager IAP_Managing;
  public SocialControl socialControl = new SocialControl();
  public Info Info = new Info();
  public SocialCloudSaveController socialCloudSaveController = new SocialCloudSaveController();
  public Raygunner Raygunner = new Raygunner();
  public Curtain curtain;
  public BoardElements boardElements;
  public MenuBG menuBg;

  /// <summary>
  /// While on, match saves are not written.
  /// </summary>
  public bool IsHandbrakeEnabled;

  public event Action<int, MatchRewardsCard.Reward, MatchRewardTier, AlphaMatchDefinition> MatchCompleted;
  public event Action ResolutionChanged;

  /// <summary>
  /// Both start at zero, so the first Update with a non-zero screen size raises ResolutionChanged
  /// once.
  /// </summary>
  int screenWidth, screenHeight;

  void Awake() {
    // Unity runs Awake before any Start, so this Init comes before AlphaMatch.Start subscribes to
    // PersistenceService.Instance.
    PersistenceService.Init( "bears-salt" );
  }

  void Start() {
    IAP_Managing.PurchaseError += ( message, productID, transactionID, isRestoring ) => PopUpDialogRequest.MessageBox( "mbPurchaseError", message );
  }

  void Update() {
    if( Screen.width != screenWidth || Screen.height != screenHeight ) {
      screenWidth = Screen.width;
      screenHeight = Screen.height;
      if( ResolutionChanged != null ) {
        ResolutionChanged();
      }
    }
  }

  public void CompleteMatch( int score, MatchRewardsCard.Reward reward, MatchRewardTier tier, AlphaMatchDefinition matchDef ) {
    MetaGameService.Instance.LocalLeaderboards.Record( matchDef.ID, score );
    if( MatchCompleted != null ) {
      MatchCompleted( score, reward, tier, matchDef );
    }
    QuitToMenu( QuitFlag.MatchCompleted );
  }

  public void QuitToMenu( QuitFlag flag ) {
    Debug.Log( "Quit to menu: " + flag );
    // Idle makes AcceptWord and FinishMatch ignore calls until the next StartMatch.
    SingletonBehaviour<AlphaMatch>.Instance.CurrentState = AlphaMatch.State.Idle;
    var scoreUI = SingletonBehaviour<AlphaMatch>.Instance.scoreScreen.GetComponent<ScoreUI>();
    if( scoreUI.rewardScreenRoot != null ) {
      Destroy( scoreUI.rewardScreenRoot );
    }
    // Rows cloned from the first breakdown row sit beside it and carry its name plus "(Clone)".
    // Those are destroyed, and the template is kept and reactivated.
    var rows = scoreUI.firstBearScoreBreakdown.transform.parent;
    for( int i = 0; i < rows.childCount; i++ ) {
      if( rows.GetChild( i ).name == scoreUI.firstBearScoreBreakdown.name + "(Clone)" ) {
        Destroy( rows.GetChild( i ).gameObject );
      }
    }
    scoreUI.firstBearScoreBreakdown.SetActive( true );
    scoreUI.rewardBarGroup.gameObject.SetActive( true );
    scoreUI.scoreScreenGroup.gameObject.SetActive( true );
    scoreUI.highScoreNotifier.SetActive( false );
    scoreUI.gameObject.SetActive( false );
    menuBg.RequestMenuBG();
  }

  /// <summary>
  /// Holds the curtain down until the token is cancelled, and waits until it is fully down.
  /// </summary>
  public IEnumerator LowerCurtain( Curtain.Drop drop, CancellationToken token, bool raiseAfterLower ) {
    curtain.RequestCurtainDownUntil( token, drop );
    // The loop yields one frame at a time until Curtain.Update has raised alpha to 1. With
    // fadeSeconds at 0.25, that takes about a quarter second from fully up.
    while( !curtain.IsCurtainFullyDown ) {
      yield return null;
    }
  }
}

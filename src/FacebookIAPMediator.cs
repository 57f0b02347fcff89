/*
 * Runs purchases through Facebook's pay dialog and turns its replies into IAPEvents. BuyItem logs
 * the user in if needed, opens the dialog and posts a placeholder asynchronous purchase whose
 * payment_id is the item ID. The dialog's reply removes that placeholder and raises the event that
 * matches the reply. No item balances are kept here, so balances read zero and taking items does
 * nothing. A restore re-verifies the stored purchases and finishes once none is being verified.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Facebook.Unity;


public class FacebookIAPMediator : IIAPMediator
{

  /// <summary>
  /// Item ID currently being negotiated with Facebook
  /// It will be nullified when payment is complete
  /// </summary>
  private string currentItemID;

  public void BuyItem( string itemID )	{
    SingletonBehaviour<AlphaGame>.Instance.StartCoroutine( 
      LogInAndPurchase( itemID ) 
    );
  }

  public int GetItemBalance( string itemID ) {
    return 0;
  }

  public void TakeItem( string itemID, int amount = 1 ) {
    return;
  }

  /// <summary>
  /// Dangling verification starts before the wait coroutine, so the coroutine's first check already
  /// sees it running. The manager starts each queued purchase in the same handler that clears the
  /// previous one, so the loop waits for the whole queue.
  /// </summary>
  public void RestoreTransactions() {
    IAPEvents.RestoreStarted();
    SingletonBehaviour<AlphaGame>.Instance.IAP_Managing.VerifyDanglingTransactions();
    var rtCo = _RestoreTransactions();
    SingletonBehaviour<AlphaGame>.Instance.IAP_Managing.StartCoroutine( rtCo );
  }

  private IEnumerator _RestoreTransactions() {
    while( SingletonBehaviour<AlphaGame>.Instance.IAP_Managing.IsVerifingTransactions() ) {
      yield return null;
    }
    IAPEvents.RestoreFinished( true );
  }

  /// <summary>
  /// Both paths end in IAPEvents.StoreInitialized: at once when Facebook is already initialized,
  /// otherwise when the mediator reports initialization.
  /// </summary>
  public void Init() {
    if( !FB.IsInitialized ) {
      FacebookMediator.Instance.Initialized += OnFacebookInit;
    } else {
      OnFacebookInit();
    }
  }

  public void Shutdown() {

  }

  private void OnFacebookInit() {
    IAPEvents.StoreInitialized();
  }

  /// <summary>
  /// Action to be done when Facebook give us feedback about a purchace
  /// </summary>
  private void OnFacebookBuyResults( Dictionary<string, object> results ) {
    // Outcomes are checked in this order: an initiated status, then completion, then cancellation,
    // then any error text, with error_message overriding error. A reply with none of these is
    // logged key by key and reported as an unknown state.
    var result_did_complete = results.ContainsKey( "did_complete" ) && (bool) results[ "did_complete" ];
    var result_cancelled = results.ContainsKey( "cancelled" ) && (bool) results[ "cancelled" ];
    var result_status = results.ContainsKey( "status" ) ? (string) results[ "status" ] : string.Empty;
    var result_error = results.ContainsKey( "error" ) ? (string) results[ "error" ] : string.Empty;
    if( results.ContainsKey( "error_message" ) ) {
      result_error = (string) results[ "error_message" ];
    }

    var callbackResults = new Dictionary<string, string>();
    foreach( var key in results.Keys ) {
      callbackResults.Add( key, results[ key ].ToString() );
    }

    // Clears the placeholder stored for this item before the real outcome is posted with
    // Facebook's own payment_id.
    SingletonBehaviour<AlphaGame>.Instance.IAP_Managing.RemoveTempAsyncPurchase( currentItemID );

    UnityEngine.Debug.Log( "Facebook pay status: " + result_status );

    if( result_status == "initiated" ) {
      IAPEvents.PurchaseAssync( currentItemID, callbackResults );
    } else if( result_did_complete || result_status == "completed" ) {
      IAPEvents.PurchaseDone( currentItemID, callbackResults );

    } else if( result_cancelled || result_status == "cancelled" ) {
      IAPEvents.PurchaseCancelled( currentItemID );
    } else if( !string.IsNullOrEmpty( result_error ) ) {
      IAPEvents.PurchaseError( result_error );
    } else {
      UnityEngine.Debug.LogError( "Unkown result for Facebook purchase. Facebook results:\n" );
      foreach( var key in results.Keys ) {
        UnityEngine.Debug.LogError( key + ": " + results[key] );
      }
      IAPEvents.PurchaseError( "Unkown purchase state: " + result_status );
    }
  }

  /// <summary>
  /// Logs the user in when needed, then opens Facebook's pay dialog for the item
  /// </summary>
  private IEnumerator LogInAndPurchase( string itemID ) {
    // Waits for any authentication change, success or failure, then checks the login state again.
    if( !UnityEngine.Social.localUser.authenticated ) {
      bool waitingLogin = true;
      Action<bool> waitAction = success => { waitingLogin = false; };
      var social = SingletonBehaviour<AlphaGame>.Instance.socialControl;
      social.AuthenticationChanged += waitAction;
      social.AttemptAuthenticate();
      while( waitingLogin ) {
        yield return null;
      }
      social.AuthenticationChanged -= waitAction;

      if( !UnityEngine.Social.localUser.authenticated ) {
        IAPEvents.PurchaseError( "Failed to log into Facebook" );
        yield break;
      }
    }

    string ProductRoot = SingletonBehaviour<AlphaGame>.Instance.storeAssets.FacebookProductRootURL;
    // Example: item ID "gold pack" becomes ProductRoot + "/gold%20pack.html".
    string URL = string.Format( "{0}/{1}.html", ProductRoot, itemID ).Replace( " ", "%20" );

    // Set before the dialog opens, because the reply handler reports its outcome under this ID.
    currentItemID = itemID;
    FacebookMediator.Instance.FacebookPayDialog( URL, OnFacebookBuyResults );
    var fakeAsyncDic = new Dictionary<string, string>();
    fakeAsyncDic.Add( "status", "initiated" );
    fakeAsyncDic.Add( "payment_id", itemID );
    IAPEvents.PurchaseAssync( itemID, fakeAsyncDic );
  }
}

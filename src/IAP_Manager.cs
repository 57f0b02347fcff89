/*
 * Runs the purchase flow between a store mediator and a receipt verifier, both chosen by factories
 * in Start, and relays the results through its own events. Store results arrive through the static
 * IAPEvents delegates. Each purchase is first written to a persisted unverified list in
 * ObscuredPrefs, then verified one at a time, with later requests queued. A verified purchase is
 * awarded once and removed from the list. A failed one keeps its failure count in the list and is
 * retried by VerifyDanglingTransactions until it has failed more than ten times.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class IAP_Manager : MonoBehaviour {

  public event Action StoreInitialized;
  public event Action<string> PurchaseStarted;
  public event Action<string> PurchaseCancelled;
  public event Action<string, string, string, bool> PurchaseError;
  public event Action<string, string, bool> PurchaseSuccessful;
  public event Action<string, string> VerificationStarted;
  public event Action<string, string, bool> PurchaseVerified;
  public event Action<string> StoreError;
  public event Action<string, string, VerificationStatus> VerificationError;
  public event Action<string, string> PurchaseReverifyAborted;

  /// <summary>
  /// True between the RestoreStarted and RestoreFinished notifications. It is copied onto each
  /// purchase created meanwhile, so listeners can tell restored purchases apart.
  /// </summary>
  public bool IsRestoringTransactions { get; private set; }

  private IReceiptVerifier receiptVerifier;
  private IIAPMediator storeMediator;

  /// <summary>
  /// ObscuredPrefs key holding the unverified purchase list as a LitJson array; a missing key reads
  /// as an empty list.
  /// </summary>
  private static readonly string s_unverifiedListPref = "store-unverified-transactions";

  /// <summary>
  /// Purchases that arrived while another one was being verified; one is taken out per verification
  /// status change.
  /// </summary>
  private Queue<UnverifiedPurchase> verificationQueue = new Queue<UnverifiedPurchase>();
  /// <summary>
  /// Transaction ID of the purchase now being verified. Null or empty means no verification is
  /// running, which both IsVerifingTransactions and StartPurchaseVerification rely on.
  /// </summary>
  private string currentVerificationTransactionID;

  public void RestorePurchases() {
    storeMediator.RestoreTransactions();
  }

  public void BuyItem( string itemID ) {
    if( PurchaseStarted != null ) {
      PurchaseStarted.Invoke( itemID );
    }

    storeMediator.BuyItem( itemID );
  }

  /// <summary>
  /// Re-verifies every purchase still in the persisted list, including those left over from earlier
  /// sessions. All but the first are queued when no verification is running.
  /// </summary>
  public void VerifyDanglingTransactions() {
    IList<UnverifiedPurchase> pendingPurchases = FetchUnverifiedTransactionList();

    foreach( UnverifiedPurchase pendingPurchase in pendingPurchases ) {
      StartPurchaseVerification( pendingPurchase );
    }
  }

  public bool IsVerifingTransactions() {
    return !string.IsNullOrEmpty( currentVerificationTransactionID );
  }

  /// <summary>
  /// Drops the Facebook mediator's placeholder purchase. When purchases are built from payment_id,
  /// that placeholder's TransactionID equals its item ID, so only entries with both fields equal to
  /// itemId are removed.
  /// </summary>
  public void RemoveTempAsyncPurchase( string itemId ) {
    IList<UnverifiedPurchase> pendingPurchases = FetchUnverifiedTransactionList();

    foreach( var pendingPurchase in pendingPurchases ) {
      if( pendingPurchase.ProductID == itemId && pendingPurchase.TransactionID == itemId ) {
        RemoveUnverifiedTransaction( pendingPurchase );
      }
    }
  }

  /// <summary>
  /// Subscribes to IAPEvents before calling Init, because the Facebook mediator can raise
  /// StoreInitialized synchronously inside Init when Facebook is already up.
  /// </summary>
  private void Start() {
    receiptVerifier = ReceiptVerifierFactory.Create();
    storeMediator = IAPMediatorFactory.Create();

    IAPEvents.StoreInitialized += OnStoreInitialized;
    IAPEvents.RestoreStarted += OnRestoreStarted;
    IAPEvents.RestoreFinished += OnRestoreFinished;
    IAPEvents.PurchaseDone += OnPurchase;
    IAPEvents.PurchaseError += OnPurchaseError;
    IAPEvents.PurchaseCancelled += OnPurchaseCancelled;
    IAPEvents.PurchaseAssync += OnPurchaseAssync;

    storeMediator.Init();

    if( receiptVerifier != null ) {
      receiptVerifier.VerificationStatusChanged += OnPurchaseVerificationStatusChanged;
    }
  }

  /// <summary>
  /// Undoes Start's subscriptions. The IAPEvents delegates are static and would otherwise keep
  /// calling this destroyed component.
  /// </summary>
  private void OnDestroy() {
    storeMediator.Shutdown();
    IAPEvents.StoreInitialized -= OnStoreInitialized;
    IAPEvents.RestoreStarted -= OnRestoreStarted;
    IAPEvents.RestoreFinished -= OnRestoreFinished;
    IAPEvents.PurchaseDone -= OnPurchase;
    IAPEvents.PurchaseError -= OnPurchaseError;
    IAPEvents.PurchaseCancelled -= OnPurchaseCancelled;
    IAPEvents.PurchaseAssync -= OnPurchaseAssync;

    if( receiptVerifier != null ) {
      receiptVerifier.VerificationStatusChanged -= OnPurchaseVerificationStatusChanged;
    }
  }

  private void OnRestoreStarted() {
    IsRestoringTransactions = true;
  }

  private void OnRestoreFinished( bool isSuccess ) {
    IsRestoringTransactions = false;
  }

  /// <summary>
  /// Shared entry for completed and asynchronous purchases. If no-ads was already removed, it
  /// returns a marker with ProductID "ABORT" and stores nothing. Otherwise it builds the purchase
  /// through the verifier, tags it with the restore flag and persists it before any verification
  /// starts.
  /// </summary>
  private UnverifiedPurchase OnPurchaseStart( string purchasedItemID, Dictionary<string, string> extra ) {
    Debug.Log( "received purchase " + purchasedItemID );

    bool removedAlreadyAds = AlphaBearStoreAssets.NO_ADS_ID == purchasedItemID && MetaGameService.Instance.GetIAPRemovedAds();
    if ( removedAlreadyAds ) {
      return new UnverifiedPurchase() {
        ProductID = "ABORT"
      };
    }
    UnverifiedPurchase currentPurchase = receiptVerifier.CreatePurchase( purchasedItemID, extra );

    currentPurchase.IsRestoring = IsRestoringTransactions;

    StoreUnverifiedTransaction( currentPurchase );
    return currentPurchase;
  }

  /// <summary>
  /// Verification starts before the store item is taken. The record already persisted by
  /// OnPurchaseStart lets VerifyDanglingTransactions pick the purchase up again later.
  /// </summary>
  private void OnPurchase( string purchasedItemID, Dictionary<string, string> extra ) {
    UnverifiedPurchase currentPurchase = OnPurchaseStart( purchasedItemID, extra );
    if ( currentPurchase.ProductID == "ABORT" ) { return; }
    StartPurchaseVerification( currentPurchase );
    // Takes one unit of the item from the store's inventory; for the Facebook and dummy mediators
    // this does nothing.
    storeMediator.TakeItem( currentPurchase.ProductID );
    Debug.Log( "inventory " + currentPurchase.ProductID + " has " + storeMediator.GetItemBalance( currentPurchase.ProductID ) );
  }

  private void OnPurchaseAssync( string purchasedItemID, Dictionary<string, string> extra ) {
    UnverifiedPurchase currentPurchase = OnPurchaseStart( purchasedItemID, extra );
    if ( currentPurchase.ProductID == "ABORT" ) { return; }
    // A payment_id equal to the item ID marks the Facebook placeholder. It stays stored until
    // RemoveTempAsyncPurchase clears it when the dialog answers.
    if( extra.ContainsKey( "payment_id" ) && extra[ "payment_id" ] == purchasedItemID ) {
      // Simulated Assynchronous completion (would be the real one for store/gplay/ios)
      return;
    }
    // Any other initiated payment is reported to listeners as cancelled and the user is told the
    // goods come later. Its stored record stays in the list for re-verification.
    OnPurchaseCancelled( purchasedItemID );

    string msg = "Payment initiated - goods will be available when payment is complete";

    PopUpDialogRequest.MessageBox( "mbPurchaseAssync", msg );
  }

  /// <summary>
  /// When no transaction is current, this purchase becomes current and the verifier coroutine
  /// starts on this component. Otherwise it waits in the queue until a status change takes it out.
  /// </summary>
  private void StartPurchaseVerification( UnverifiedPurchase purchaseToVerify ) {
    bool startVerification = string.IsNullOrEmpty( currentVerificationTransactionID );

    if( startVerification ) {
      currentVerificationTransactionID = purchaseToVerify.TransactionID;

      if( VerificationStarted != null ) {
        VerificationStarted.Invoke( purchaseToVerify.ProductID, currentVerificationTransactionID );
      }
      Debug.Log( "starting verification on " + purchaseToVerify );
      StartCoroutine( receiptVerifier.Verify( purchaseToVerify ) );
    } else {
      verificationQueue.Enqueue( purchaseToVerify );
    }
  }

  /// <summary>
  /// Duplicates, judged by UnverifiedPurchase.Equals, are not added again, so the same purchase
  /// delivered twice makes one record.
  /// </summary>
  private void StoreUnverifiedTransaction( UnverifiedPurchase purchase ) {
    IList<UnverifiedPurchase> unverifiedPurchaseList = FetchUnverifiedTransactionList();

    if( !IsPurchaseInList( purchase, unverifiedPurchaseList ) ) {
      unverifiedPurchaseList.Add( purchase );
      StoreUnverifiedTransactionsList( unverifiedPurchaseList );
    } else {
      Debug.Log( "Skipped tracking repeated purchase " + purchase );
    }
  }

  private bool IsPurchaseInList( UnverifiedPurchase purchaseToFind, IList<UnverifiedPurchase> purchaseList ) {
    for( int i = 0; i < purchaseList.Count; i++ ) {
      if( purchaseList[ i ].Equals( purchaseToFind ) ) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Removes the first entry equal to the argument by shifting each later entry down one and
  /// dropping the last slot. Example: removing B from [A, B, C], index 1 becomes C to give [A, C,
  /// C]; index 2 is last and is not copied; RemoveAt then gives [A, C]. Nothing is saved when no
  /// entry matches.
  /// </summary>
  private void RemoveUnverifiedTransaction( UnverifiedPurchase purchaseToRemove ) {
    IList<UnverifiedPurchase> unverifiedPurchases = FetchUnverifiedTransactionList();

    bool found = false;
    for( int i = 0; i < unverifiedPurchases.Count; i++ ) {
      found = found || unverifiedPurchases[ i ].Equals( purchaseToRemove );
      if( found && i != unverifiedPurchases.Count - 1 ) {
        unverifiedPurchases[ i ] = unverifiedPurchases[ i + 1 ];
      }
    }

    if( found ) {
      unverifiedPurchases.RemoveAt( unverifiedPurchases.Count - 1 );
      StoreUnverifiedTransactionsList( unverifiedPurchases );
    }
  }

  /// <summary>
  /// Overwrites the first stored entry equal to the argument with the argument itself, persisting
  /// changed fields such as FailedAttemptCount or IsAwarded. A purchase not in the list is not
  /// added.
  /// </summary>
  private void SetUnverifiedPurchase( UnverifiedPurchase purchaseToAward ) {
    IList<UnverifiedPurchase> unverifiedPurchases = FetchUnverifiedTransactionList();

    for( int i = 0; i < unverifiedPurchases.Count; i++ ) {
      if( unverifiedPurchases[ i ].Equals( purchaseToAward ) ) {
        unverifiedPurchases[ i ] = purchaseToAward;
        StoreUnverifiedTransactionsList( unverifiedPurchases );
        return;
      }
    }
  }

  /// <summary>
  /// Every write is saved at once, so the stored list follows each change.
  /// </summary>
  private void StoreUnverifiedTransactionsList( IList<UnverifiedPurchase> unverifiedPurchases ) {
    string jsonList = JsonMapper.ToJson( unverifiedPurchases );
    ObscuredPrefs.SetString( s_unverifiedListPref, jsonList );
    ObscuredPrefs.Save();
  }

  /// <summary>
  /// Any read or parse failure is logged and treated as an empty list; the stored string stays as
  /// it is until the next write replaces it.
  /// </summary>
  private IList<UnverifiedPurchase> FetchUnverifiedTransactionList() {
    try {
      string jsonList = ObscuredPrefs.GetString( s_unverifiedListPref, "[]" );
      List<UnverifiedPurchase> unverifiedPurchaseList = JsonMapper.ToObject<List<UnverifiedPurchase>>( jsonList );
      return unverifiedPurchaseList;
    } catch( Exception exc ) {
      Debug.LogError( "Error fetching unver transaction list. " + exc );
      return new List<UnverifiedPurchase>();
    }
  }

  /// <summary>
  /// Clears the current transaction first, so the queued start at the end can take the slot.
  /// </summary>
  private void OnPurchaseVerificationStatusChanged( UnverifiedPurchase purchase, VerificationStatus status ) {
    Debug.Log( "verified " + purchase + " with " + status );
    currentVerificationTransactionID = null;

    // A verified purchase is awarded, then removed from the persisted list. The IsAwarded flag set
    // in TryConsumePurchase stops a second award if the same purchase is verified again.
    if( status == VerificationStatus.Verified ) {
      if( PurchaseVerified != null ) {
        PurchaseVerified( purchase.ProductID, purchase.TransactionID, purchase.IsRestoring );
      }

      TryConsumePurchase( purchase, status );
      RemoveUnverifiedTransaction( purchase );
    } else {
      if( VerificationError != null ) {
        VerificationError( purchase.ProductID, purchase.TransactionID, status );
      }

      if( PurchaseError != null ) {
        // The user-facing text carries the VerificationStatus as its integer value.
        string friendlyError = string.Format( "Error during purchase. Please try again later. (Error {0})", (int) status );
        PurchaseError(
          friendlyError,
          purchase.ProductID,
          purchase.TransactionID,
          purchase.IsRestoring );
      }

      // Each failed attempt adds one. The eleventh failure (11 > 10) raises
      // PurchaseReverifyAborted and drops the record; earlier failures write the new count back,
      // so the next dangling check retries the purchase.
      purchase.FailedAttemptCount++;

      if( purchase.FailedAttemptCount > 10 ) {
        if( PurchaseReverifyAborted != null ) {
          PurchaseReverifyAborted( purchase.ProductID, purchase.TransactionID );
        }

        RemoveUnverifiedTransaction( purchase );
      } else {
        SetUnverifiedPurchase( purchase );
      }
    }

    // Starting the next queued purchase in this same handler keeps IsVerifingTransactions true
    // across the queue, which the Facebook restore waits on.
    if( verificationQueue.Count > 0 ) {
      UnverifiedPurchase pendingPurhcase = verificationQueue.Dequeue();
      StartPurchaseVerification( pendingPurhcase );
    }
  }

  /// <summary>
  /// Awards a verified purchase once. Currency packs credit their quantity and take the store item;
  /// the no-ads item is switched on. removedAlreadyAds is read before SetIAPRemovedAds, so a first
  /// no-ads purchase still raises PurchaseSuccessful and a repeat does not. IsAwarded is then
  /// written back to stop a repeat award.
  /// </summary>
  private void TryConsumePurchase( UnverifiedPurchase purchase, VerificationStatus status ) {
    if( purchase.IsAwarded ) { return; }

    string purchasedItemID = purchase.ProductID;
    string purchasedTransactionID = purchase.TransactionID;

    bool removedAlreadyAds = AlphaBearStoreAssets.NO_ADS_ID == purchasedItemID && MetaGameService.Instance.GetIAPRemovedAds();

    AlphaBearStoreAssets assets = SingletonBehaviour<AlphaGame>.Instance.storeAssets;
    AlphaBearStoreAssets.CurrencyPack purchasedPack;

    if( assets.IsCurrencyPack( purchasedItemID, out purchasedPack ) ) {
      ConsumeCurrencyPack( purchasedItemID, purchasedPack.Quantity );
    } else if( AlphaBearStoreAssets.NO_ADS_ID == purchasedItemID ) {
      MetaGameService.Instance.SetIAPRemovedAds();
    }

    if ( !removedAlreadyAds && PurchaseSuccessful != null ) {
      PurchaseSuccessful( purchasedItemID, purchasedTransactionID, purchase.IsRestoring );
    }

    purchase.IsAwarded = true;
    SetUnverifiedPurchase( purchase );
  }

  private void OnPurchaseCancelled( string cancelledItemID ) {
    if( PurchaseCancelled != null ) {
      PurchaseCancelled( cancelledItemID );
    }
  }

  /// <summary>
  /// Store-level errors carry no product or transaction, so those arguments are null.
  /// </summary>
  private void OnPurchaseError( string errorMessage ) {
    if( PurchaseError != null ) {
      PurchaseError( errorMessage, null, null, IsRestoringTransactions );
    }

    if( StoreError != null ) {
      StoreError( errorMessage );
    }
  }

  /// <summary>
  /// Listeners hear of initialization before leftover transactions are re-verified and store
  /// balances are drained.
  /// </summary>
  private void OnStoreInitialized() {
    if( StoreInitialized != null ) {
      StoreInitialized();
    }

    ConsumeExcessItems();
  }

  /// <summary>
  /// Re-verifies stored purchases, then takes each currency pack's and the no-ads item's full store
  /// balance, so no unconsumed units stay with the store.
  /// </summary>
  private void ConsumeExcessItems() {
    VerifyDanglingTransactions();

    IList<AlphaBearStoreAssets.CurrencyPack> currencyPacks = SingletonBehaviour<AlphaGame>.Instance.storeAssets.DetailedCurrencyPacks;

    for( int i = 0; i < currencyPacks.Count; i++ ) {
      string packID = currencyPacks[ i ].ID;
      int currentItemBalance = storeMediator.GetItemBalance( packID );
      storeMediator.TakeItem( packID, currentItemBalance );
    }

    int currentNoAdsBalance = storeMediator.GetItemBalance( AlphaBearStoreAssets.NO_ADS_ID );
    storeMediator.TakeItem( AlphaBearStoreAssets.NO_ADS_ID, currentNoAdsBalance );
  }

  /// <summary>
  /// Records the coin quantity for tracking, then takes one unit of the pack from the store.
  /// </summary>
  private void ConsumeCurrencyPack( string packID, int currencyQuantity ) {
    MetaGameService.Instance.TrackCoinsPurchasedWithIAP( currencyQuantity );
    storeMediator.TakeItem( packID );
  }
}

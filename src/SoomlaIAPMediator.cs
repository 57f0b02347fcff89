/*
 * Bridges the Soomla store to the game's IAPEvents. Init subscribes a handler to each of six store
 * events and then initialises the store, and each handler forwards its event to IAPEvents, most of
 * them logging first. Shutdown removes the same handlers. Buying, restoring, balances and taking
 * items go straight to Soomla's StoreInventory and SoomlaStore.
 */
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// The app store's billing through Soomla, handing its events on to IAPEvents.
/// </summary>
public class SoomlaIAPMediator : IIAPMediator {

  public void Init() {
    StoreEvents.OnSoomlaStoreInitialized += OnStoreInitialized;
    StoreEvents.OnMarketPurchase += OnMarketPurchase;
    StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
    StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;
    StoreEvents.OnRestoreTransactionsStarted += OnRestoreTransactionsStarted;
    StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;

    // The handlers are attached before Initialize so that the store-initialised event is not
    // missed if it is raised during this call.
    SoomlaStore.Initialize();
  }

  /// <summary>
  /// Shutdown must remove the same method groups that Init added. Calling Init twice without
  /// Shutdown would subscribe each handler twice, and each event would then reach IAPEvents twice.
  /// </summary>
  public void Shutdown() {
    StoreEvents.OnSoomlaStoreInitialized -= OnStoreInitialized;
    StoreEvents.OnMarketPurchase -= OnMarketPurchase;
    StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
    StoreEvents.OnUnexpectedStoreError -= OnUnexpectedStoreError;
    StoreEvents.OnRestoreTransactionsStarted -= OnRestoreTransactionsStarted;
    StoreEvents.OnRestoreTransactionsFinished -= OnRestoreTransactionsFinished;
  }

  public void BuyItem( string itemID ) {
    StoreInventory.BuyItem( itemID );
  }

  public void RestoreTransactions() {
    SoomlaStore.RestoreTransactions();
  }

  public int GetItemBalance( string itemID ) {
    return StoreInventory.GetItemBalance( itemID );
  }

  public void TakeItem( string itemID, int amount = 1 ) {
    StoreInventory.TakeItem( itemID, amount );
  }

  private void OnStoreInitialized() {
    Debug.Log( "Soomla store initialised" );
    IAPEvents.StoreInitialized();
  }

  private void OnMarketPurchase( string itemID, Dictionary<string, string> extra ) {
    Debug.Log( "Soomla purchase of " + itemID );
    IAPEvents.PurchaseDone( itemID, extra );
  }

  private void OnMarketPurchaseCancelled( string itemID ) {
    Debug.Log( "Soomla purchase of " + itemID + " cancelled" );
    IAPEvents.PurchaseCancelled( itemID );
  }

  /// <summary>
  /// Store errors are not logged here and carry no item id, only the message.
  /// </summary>
  private void OnUnexpectedStoreError( string message ) {
    IAPEvents.PurchaseError( message );
  }

  private void OnRestoreTransactionsStarted() {
    Debug.Log( "Soomla restore started" );
    IAPEvents.RestoreStarted();
  }

  private void OnRestoreTransactionsFinished( bool success ) {
    Debug.Log( "Soomla restore finished: " + success );
    IAPEvents.RestoreFinished( success );
  }
}

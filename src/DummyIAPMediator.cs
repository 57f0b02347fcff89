/*
 * Stands in where purchases are unsupported: balances read zero, taking items does nothing, buying
 * posts an error, and a restore starts and finishes successfully at once.
 */
using UnityEngine;

internal class DummyIAPMediator : IIAPMediator {

  public int GetItemBalance( string itemID ) {
    return 0;
  }

  public void TakeItem( string itemID, int amount ) {}

  public void BuyItem( string itemID ) {
    IAPEvents.PurchaseError( "Purchases are not supported in this build" );
  }

  public void RestoreTransactions() {
    IAPEvents.RestoreStarted();
    IAPEvents.RestoreFinished( true );
  }

  public void Init() {}

  public void Shutdown() {}
}

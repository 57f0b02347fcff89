/// <summary>
/// One store's billing, reporting back through IAPEvents.
/// </summary>
public interface IIAPMediator {
  void Init();
  void Shutdown();
  void BuyItem( string itemID );
  void RestoreTransactions();
  int GetItemBalance( string itemID );
  void TakeItem( string itemID, int amount = 1 );
}

using UnityEngine;

public class AlphaGame : SingletonBehaviour<AlphaGame> {

  public AlphaBearStoreAssets storeAssets = new AlphaBearStoreAssets();
  public IAP_Manager IAP_Managing;
  public SocialControl socialControl = new SocialControl();
  public Info Info = new Info();

  void Start() {
    IAP_Managing.PurchaseError += ( message, productID, transactionID, isRestoring ) => PopUpDialogRequest.MessageBox( "mbPurchaseError", message );
  }
}

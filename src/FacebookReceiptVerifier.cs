/*
 * Verifies a Facebook payment by asking the game's client for the payment's status and mapping the
 * first action's status to a verification result. The payment_id from the store reply becomes the
 * transaction ID. The purchase is kept in a field because the status callback receives only JSON,
 * so the field holds one verification at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Random = UnityEngine.Random;

internal class FacebookReceiptVerifier : IReceiptVerifier {

  private UnverifiedPurchase purchase;
  private AlphaClient client;

  public event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

  public UnverifiedPurchase CreatePurchase( string productID, Dictionary<string, string> info ) {
    return new UnverifiedPurchase() {
      TransactionID = info[ "payment_id" ],
      ProductID = productID,
      PurchaseTime = DateTime.Now
    };
  }

  public IEnumerator Verify( UnverifiedPurchase purchaseToVerify ) {
    Debug.Log( "Facebook Verify: " + purchaseToVerify.TransactionID );
    this.purchase = purchaseToVerify;
    // The client is created on first use and reused after that.
    if( client == null ) {
      client = new AlphaClient();
    }

    IEnumerator statusQuery = client.GetFacebookPaymentStatus(
      purchaseToVerify.TransactionID, false, OnPaymentStatus
    );

    yield return SingletonBehaviour<AlphaGame>.Instance.StartCoroutine( statusQuery );
  }

  private void OnPaymentStatus( string rawJson ) {
    var json = JsonMapper.ToObject( rawJson );
    string status = string.Empty;
    try {
      status = json[ "actions" ][ 0 ][ "status" ].ToString();
    } catch( Exception ) {
      Debug.LogError( "Format error in Facebook's payment response" );
      VerificationStatusChanged( purchase, VerificationStatus.Unverified_UntrustedComms );
      return;
    }

    // An initiated payment raises no status change, and neither does any status other than the
    // three handled here.
    if( status == "initiated" ) {
      Debug.Log( "Assynchronous payment still waiting completion" );
    } else if( status == "failed" ) {
      VerificationStatusChanged( purchase, VerificationStatus.Unverified_BadReceipt );
    } else if( status == "completed" ) {
      VerificationStatusChanged( purchase, VerificationStatus.Verified );
    }
  }
}

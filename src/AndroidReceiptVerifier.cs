using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

internal class AndroidReceiptVerifier : IReceiptVerifier {

  public event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

  public UnverifiedPurchase CreatePurchase(string productID, Dictionary<string, string> info) {
    UnverifiedPurchase newPurchase = new UnverifiedPurchase() {
      ProductID = productID,
      PurchaseTime = DateTime.Now,
      TransactionID = info[ "purchaseToken" ],
    };
    return newPurchase;
  }

  public IEnumerator Verify(UnverifiedPurchase purchaseToVerify) {
#if UNITY_ANDROID
    // Placeholder for the obfuscated request signing key bytes
    byte[] keyArr = new byte[ 23 ];

    for( int keyIndex = 0; keyIndex < keyArr.Length; keyIndex++ ) {
      keyArr[ keyIndex ] = (byte) ( keyArr[ keyIndex ] ^ 20 );
    }

    Array.Reverse( keyArr );

    keyArr[ 20 ] = 110;

    string sigKey = Encoding.UTF8.GetString( keyArr );

    // Make web POST request to verification server
    string devID = SingletonBehaviour<AlphaGame>.Instance.Info.OriginalUserID;
    string requestData = string.Format(
        "{{\"prod-id\":\"{0}\",\"device\":\"{1}\",\"token\":\"{2}\"}}",
        purchaseToVerify.ProductID,
        devID,
        purchaseToVerify.TransactionID );

    Dictionary<string, string> headers = new Dictionary<string, string>();
    headers[ "CONTENT-TYPE" ] = "application/json";

    string requestSig = Utils.ComputeHashSignature( sigKey, devID + purchaseToVerify.TransactionID );

    string url = "https://kvs.receipts.example/kvs/skav2receipt_" + requestSig;
    Debug.Log( "to url " + url );
    Debug.Log( "content: " + requestData );

    WWW verifyRequest = new WWW(
      url,
      Encoding.UTF8.GetBytes( requestData ),
      headers );

    yield return verifyRequest;

    Debug.Log( "got response \"" + verifyRequest.text + "\" err:\"" + verifyRequest.error + "\"" );

    if( verifyRequest.error != null ) {
      Debug.LogError( "Error reaching verify server with: " + verifyRequest.error );
      VerificationStatusChanged( purchaseToVerify, VerificationStatus.Unverified_Unreachable );
      yield break;
    }

    VerificationObject verResponse = VerifyResponse( verifyRequest.text );

    if( verResponse.IsError ) {
      Debug.LogError( "Error from verify server with: " + verResponse.error );
      VerificationStatusChanged( purchaseToVerify, VerificationStatus.Unverified_UntrustedComms );
      yield break;
    }

    bool isMatchingDetails = verResponse.transaction == purchaseToVerify.TransactionID && verResponse.product == purchaseToVerify.ProductID;

    if( verResponse.IsEmpty || !isMatchingDetails ) {
      Debug.LogError( "verify failed for transaction" );
      VerificationStatusChanged( purchaseToVerify, VerificationStatus.Unverified_BadReceipt );
      yield break;
    }

    // Placeholder for the obfuscated response signing key bytes
    byte[] responseSigKeyBytes = new byte[ 21 ];

    Array.Reverse( responseSigKeyBytes );

    for( int keyIndex = 0; keyIndex < responseSigKeyBytes.Length; keyIndex++ ) {
      responseSigKeyBytes[ keyIndex ] = (byte) ( responseSigKeyBytes[ keyIndex ] ^ 33 );
    }

    string serverKey = Encoding.UTF8.GetString( responseSigKeyBytes );

    string expectedSig = Utils.ComputeHashSignature( serverKey, devID + purchaseToVerify.TransactionID );

    // Check the response > compare our version of the sig > out VerificationStatusChanged
    if( verResponse.sig != expectedSig ) {
      Debug.LogError( "Invalid verify sig for transaction" );
      VerificationStatusChanged( purchaseToVerify, VerificationStatus.Unverified_UntrustedComms );
      yield break;
    }

    VerificationStatusChanged( purchaseToVerify, VerificationStatus.Verified );
#else
    yield break;
#endif
  }

  private VerificationObject VerifyResponse( string responseText ) {
    try {
      return JsonMapper.ToObject<VerificationObject>( responseText );
    } catch( Exception exc ) {
      Debug.LogError( "cannot map receipt response " + exc );
      return VerificationObject.s_empty;
    }
  }

  private struct VerificationObject {
    public string sig;
    public string transaction;
    public string product;
    public string error;

    public static readonly VerificationObject s_empty = new VerificationObject();

    public bool IsEmpty => string.IsNullOrEmpty( sig );
    public bool IsError => !string.IsNullOrEmpty( error );
  }
}

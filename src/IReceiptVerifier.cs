using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Makes a purchase record from the store's result and checks it, reporting the outcome through
/// VerificationStatusChanged.
/// </summary>
public interface IReceiptVerifier {
  event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

  UnverifiedPurchase CreatePurchase( string productID, Dictionary<string, string> info );

  IEnumerator Verify( UnverifiedPurchase purchaseToVerify );
}

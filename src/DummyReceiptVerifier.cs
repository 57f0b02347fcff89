/*
 * Simulates receipt verification. Creating purchases is handed to the verifier that the factory
 * returns. Verify waits one second of unscaled time, then reports the purchase as Verified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

internal class DummyReceiptVerifier : IReceiptVerifier {

  private static float s_simulatedLatency = 1f;

  public event Action<UnverifiedPurchase, VerificationStatus> VerificationStatusChanged;

  public UnverifiedPurchase CreatePurchase( string productID, Dictionary<string, string> info ) {
    return ReceiptVerifierFactory.Create().CreatePurchase( productID, info );
  }

  public IEnumerator Verify( UnverifiedPurchase purchaseToVerify ) {
    // Unscaled time keeps the simulated delay running even when the game's time scale is zero or
    // slowed.
    float endTime = Time.unscaledTime + s_simulatedLatency;

    while( Time.unscaledTime < endTime ) {
      yield return null;
    }

    VerificationStatus nextResult = VerificationStatus.Verified;

    VerificationStatusChanged( purchaseToVerify, nextResult );
  }
}

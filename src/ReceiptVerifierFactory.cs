internal static class ReceiptVerifierFactory {

  /// <summary>
  /// Facebook payments are checked through the Graph API, every other store through the receipt
  /// server. DummyReceiptVerifier is never made here: it reports every purchase verified.
  /// </summary>
  public static IReceiptVerifier Create() {
    if( PlatformSpecifics.IsFacebook() ) {
      return new FacebookReceiptVerifier();
    }

    return new AndroidReceiptVerifier();
  }
}

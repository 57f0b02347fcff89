/// <summary>
/// Picks the store mediator: the dummy when the platform has no IAP, Facebook on Facebook,
/// otherwise Soomla.
/// </summary>
internal static class IAPMediatorFactory {

  public static IIAPMediator Create() {
    if( !PlatformSpecifics.DoesIAP() ) {
      return new DummyIAPMediator();
    }

    if( PlatformSpecifics.IsFacebook() ) {
      return new FacebookIAPMediator();
    }

    return new SoomlaIAPMediator();
  }
}

using System;
using System.Collections;

/// <summary>
/// Queries the game's services on behalf of the store.
/// </summary>
public class AlphaClient {

  /// <summary>
  /// Asks the Graph API for the payment's actions and hands the raw JSON answer on.
  /// </summary>
  public IEnumerator GetFacebookPaymentStatus( string paymentID, bool addAccessToken, Action<string> onResult ) {
    string response = null;
    FacebookMediator.Instance.GraphAPI( paymentID, "actions", result => response = result, addAccessToken );

    while( response == null ) {
      yield return null;
    }

    onResult( response );
  }
}

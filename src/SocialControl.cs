using System;
using UnityEngine;

/// <summary>
/// Signs the player in to the platform's social service.
/// </summary>
public class SocialControl {

  public event Action<bool> AuthenticationChanged;

  public void AttemptAuthenticate() {
    Social.localUser.Authenticate( success => {
      if( AuthenticationChanged != null ) {
        AuthenticationChanged( success );
      }
    } );
  }
}

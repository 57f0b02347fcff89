using UnityEngine;

public static class PlatformSpecifics {

  public static bool DoesIAP() {
    return Application.platform == RuntimePlatform.Android
      || Application.platform == RuntimePlatform.IPhonePlayer
      || Application.platform == RuntimePlatform.WebGLPlayer;
  }

  /// <summary>
  /// The web build runs on Facebook's canvas and pays through it.
  /// </summary>
  public static bool IsFacebook() {
    return Application.platform == RuntimePlatform.WebGLPlayer;
  }
}

using UnityEngine;

/// <summary>
/// The one live component of type T, looked up in the scene when not known yet.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

  private static T s_instance;

  public static T Instance {
    get {
      if( s_instance == null ) {
        s_instance = FindObjectOfType<T>();
      }
      return s_instance;
    }
  }

  public static bool HasInstance {
    get { return Instance != null; }
  }
}

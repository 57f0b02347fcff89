using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's message box. While shown it stands on the menu's screen stack as a dialog; its close
/// button hides it.
/// </summary>
public class PopUpDialogRequest : SingletonBehaviour<PopUpDialogRequest> {

  [SerializeField] GameObject dialog;
  [SerializeField] Text messageText;

  ScreenStacker stacker = new ScreenStacker( ScreenStack.Type.Dialog );

  public static void MessageBox( string id, string message ) {
    Instance.Show( id, message );
  }

  void Show( string id, string message ) {
    messageText.text = message;
    dialog.SetActive( true );
    stacker.OnShow( id );
  }

  public void Close() {
    dialog.SetActive( false );
    stacker.OnHide();
  }
}

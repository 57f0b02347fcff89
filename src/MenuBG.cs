/*
 * Shows the menu background's game object when RequestMenuBG is called.
 */
using UnityEngine;

public class MenuBG : MonoBehaviour
{
	public void RequestMenuBG()
	{
		gameObject.SetActive( true );
	}
}

/*
 * Keeps the menu's screen stack and UI constants, logging each screen entered.
 */
using UnityEngine;

public class AlphaMenu : SingletonBehaviour< AlphaMenu >
{
	public ScreenStack OpenScreens = new ScreenStack();
	public UIConstants uiConstants = new UIConstants();

	void Awake()
	{
		OpenScreens.EnteredScreen += ( screen ) => Debug.Log( "Entered screen " + screen );
	}
}

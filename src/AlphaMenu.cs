using UnityEngine;

public class AlphaMenu : SingletonBehaviour< AlphaMenu >
{
	public ScreenStack OpenScreens = new ScreenStack();

	void Awake()
	{
		OpenScreens.EnteredScreen += ( screen ) => Debug.Log( "Entered screen " + screen );
	}
}

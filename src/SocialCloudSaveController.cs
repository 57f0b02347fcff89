using System;
using UnityEngine;

/// <summary>
/// Uploads the player's meta state to the backend, logging in first.
/// </summary>
public class SocialCloudSaveController
{
	PlayfabMediator playfab = new PlayfabMediator();

	public static void Log( string message )
	{
		Debug.Log( message );
	}

	public void SaveToCloud()
	{
		Action upload = null;
		upload = () =>
		{
			playfab.LoggedIn -= upload;
			playfab.UserData_Upload( "meta-state", MetaGameService.Instance.StateJson, () => Log( "CLOUD upload done" ) );
		};
		playfab.LoggedIn += upload;
		playfab.Login( SingletonBehaviour< AlphaGame >.Instance.Info.OriginalUserID );
	}
}

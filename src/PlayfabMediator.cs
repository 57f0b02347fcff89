/*
 * Wraps PlayFab client calls. Login signs in with a custom ID, creating the account if needed,
 * stores the PlayFab ID and raises LoggedIn. UserData_Download sends that stored ID, so it depends
 * on Login having completed. Every request sends failures to LogPlayfabError, which only logs a
 * warning, so callbacks fire on success alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class PlayfabMediator
{
	//Constructor
	public PlayfabMediator()
	{
		PlayFab.PlayFabSettings.TitleId = PlayFabTitleID;
	}

	private const string PlayFabTitleID = "PLAYFAB_TITLE_ID";
	
	//Events
	public event Action LoggedIn;

	//Methods
	public void Login (string userID)
	{
		var request = new LoginWithCustomIDRequest()
		{
			TitleId = PlayFabTitleID,
			CreateAccount = true,
			CustomId = userID
		};
		PlayFabClientAPI.LoginWithCustomID(request, (result) => 
		{
			PlayFabUserId = result.PlayFabId;
			//Initial setup to set the PlayFab api version to the non-testing version.
			var getRequest = new GetCloudScriptUrlRequest()
			{
				Testing = false
			};
			PlayFabClientAPI.GetCloudScriptUrl(getRequest, null, null, null);

			if (LoggedIn != null)	LoggedIn();

			Debug.Log(string.Format("Playfab.Login: logged user {0} in Playfab with ID={1} ({2})",
				userID, 
				result.PlayFabId, 
				result.NewlyCreated ? "new account" : "existing account"));
		}, LogPlayfabError);
	}

	public void RunCloudScript(string functionName, Dictionary<string, string> args, Action<Dictionary<string, string>> callback)
	{
		var request = new RunCloudScriptRequest
		{
			ActionId = functionName,
			Params = args
		};
		PlayFabClientAPI.RunCloudScript( request, (result) => 
		{
			if (callback != null)
			{
				// Results is turned into text and parsed again as a string-to-string map, so the
				// cloud script's result must fit that shape.
				callback(PlayFab.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(result.Results.ToString()));
			}
		}, LogPlayfabError); 
	}

	public void UserData_Upload(string key, string data, Action callback = null)
	{
		var request = new UpdateUserDataRequest()
		{
			Data = new Dictionary<string, string> { {key, data} }
		};
		PlayFabClientAPI.UpdateUserData(request, (result) =>
		{
			if (callback != null)
			{
				callback();
			}
		}, LogPlayfabError);
	}

	public void UserData_Download(string key, Action<string> callback)
	{
		var request = new GetUserDataRequest()
		{
			PlayFabId = PlayFabUserId,
			Keys = new List<string> { key }
		};
		PlayFabClientAPI.GetUserData(request, (result) =>
		{
			// A missing key only logs a warning and the callback is never called, so callers
			// waiting on it get no reply.
			if (!result.Data.ContainsKey(key))
			{
				Debug.LogWarning(string.Format("Playfab.UserData_Download: Requested data for key {0} didn't exist", key));
				return;
			}

			if (callback != null)
			{
				callback(result.Data[key].Value);
			}
		}, LogPlayfabError);
	}

	public void UserData_Remove(string key)
	{
		var request = new UpdateUserDataRequest()
		{
			KeysToRemove = new List<string> { key }
		};
		// The success handler is empty, and only errors are reported.
		PlayFabClientAPI.UpdateUserData(request, (result) => {}, LogPlayfabError);
	}

	//Properties
	public string PlayFabUserId { get; private set; }

	//Privates
	private void LogPlayfabError(PlayFabError error)
	{
		// Builds a brace-wrapped text of ErrorDetails with each key followed by its messages in
		// brackets. For example, key "Email" with message "bad" gives "{  Email: [\n    bad\n
		// ],}". Several messages for one key are joined with no separator.
		var detailsStr = string.Empty;
		if (error.ErrorDetails != null)
		{
			detailsStr += '{';
			foreach (var key in error.ErrorDetails.Keys)
			{
				string errorStr = "  " + key + ": [\n";
				foreach (var value in error.ErrorDetails[key])
				{
					errorStr += "    " + value;
				}
				errorStr += "\n  ],";
				detailsStr += errorStr;
			}
			detailsStr += '}';
		}
		Debug.LogWarning(string.Format("Playfab Error: {0}\nHttpCode={1}, HttpStatus={2}\nErrorDetails: {3}\nErrorMessage: {4}",
			error.Error.ToString(), error.HttpCode, error.HttpStatus, detailsStr, error.ErrorMessage));
	}
}

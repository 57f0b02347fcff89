/*
 * Wraps the Facebook SDK in a lazily created singleton whose constructor starts SDK
 * initialization. A login requested before initialization finishes is remembered and replayed from
 * InitComplete. Login results flow from AuthCallback into DoLogin, which stores the user ID, calls
 * the single saved login callback and raises LoggedIn only on success. The class also opens a
 * canvas pay dialog and sends Graph API GET requests that hand back the raw result text.
 */
using UnityEngine;
using Facebook.Unity;
using System;
using System.Collections.Generic;

public class FacebookMediator 
{	
	//Methods & Variables
	private static FacebookMediator _instance = null;
	private Action<bool> callbackOnLogin;
	/// <summary>
	/// Set when FacebookLogin runs before the SDK is ready, so InitComplete can retry the login
	/// with the saved callback.
	/// </summary>
	private bool loginAfterInit = false;
	
	public event Action LoggedIn;
	public event Action Initialized;


	//Constructor
	public FacebookMediator()
	{
		FB.Init(InitComplete);
	}

	public void FacebookLogin(Action<bool> callback = null)
	{
		callbackOnLogin = callback;

		if (!FB.IsInitialized)
		{
			loginAfterInit = true;
			return;
		}

		FB.ActivateApp();

		var perms = new List<string>(){};
		FB.LogInWithReadPermissions(perms, AuthCallback);
	}

	public void FacebookPayDialog(string productURL, Action<Dictionary<string, object>> callback)
	{
		FacebookDelegate<IPayResult> onPay = (response) =>
		{
			Debug.Log("Facebook Pay result: " + response.RawResult);
			var result = Facebook.MiniJSON.Json.Deserialize(response.RawResult) as Dictionary<string, object>;
			callback(result);
		};
		FB.Canvas.Pay(productURL, "purchaseitem", 1, null, null, null, null, null, onPay );
	}

	public void GraphAPI(string endpoint, string fields, Action<string> callback, bool addAccessToken = true)
	{
		// For example, endpoint "me" with fields "id,name" gives "me?fields=id,name", and the
		// access token is appended after it when addAccessToken is true.
		var url = string.Format("{0}?fields={1}", endpoint, fields);
		if (addAccessToken)
		{
			url += "&access_token=" + AccessToken.CurrentAccessToken.TokenString;
		}

		FB.API(url, HttpMethod.GET, (IGraphResult response) =>
		{
			callback(response.RawResult);
		});
	}


	//Properties
	public static FacebookMediator Instance
	{ 
		get 
		{
			if (_instance == null)
			{
				_instance = new FacebookMediator();
			}

			return _instance;
		}
	}

	public string FBUserId { get; private set; }
	/// <summary>
	/// Derived from the stored ID, so a null ID from a failed or cancelled login leaves this false.
	/// </summary>
	public bool IsLoggedIn { get { return !string.IsNullOrEmpty(FBUserId); } }


	//Privates
	public void InitComplete()
	{
		if (Initialized != null) Initialized();

		if (loginAfterInit) FacebookLogin(callbackOnLogin);
	}

	private void DoLogin(string ID)
	{
		Debug.Log("Facebook UserID: " + ID);
		FBUserId = ID;

		// The callback gets false when no ID was stored, while LoggedIn fires only on success.
		if(callbackOnLogin != null)	callbackOnLogin(IsLoggedIn);
		if (LoggedIn != null && IsLoggedIn) 		LoggedIn();

	}

	private void AuthCallback(ILoginResult result)
	{
		if (!FB.IsLoggedIn)
		{
			Debug.Log("User cancelled login");
		}
		var token = AccessToken.CurrentAccessToken;
		// When there is no token, null is passed and DoLogin reports failure.
		DoLogin(token != null ? token.UserId : null);
	}
}

// Stand-in for the PlayFab client SDK (PlayFab, PlayFab.ClientModels, PlayFab.Json): the game's
// backend held in memory. Accounts, user data and cloud scripts (none unless a test registers one);
// each call answers on a later frame, and a call before login gets the error callback.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}

	/// <summary>
	/// This stub defines only three error codes, whereas PlayFab's PlayFabErrorCode enum has many
	/// more.
	/// </summary>
	public enum PlayFabErrorCode { AccountNotFound, NotAuthenticated, CloudScriptNotFound }

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public int HttpCode;
		public string HttpStatus;
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails;
	}

	public static class PlayFabClientAPI
	{
		static readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
		static readonly Dictionary<string, Dictionary<string, string>> userData = new Dictionary<string, Dictionary<string, string>>();
		static readonly Dictionary<string, Func<Dictionary<string, string>, object>> cloudScripts = new Dictionary<string, Func<Dictionary<string, string>, object>>();
		static string loggedIn;

		/// <summary>For tests only: a cloud script function that RunCloudScript can run.</summary>
		public static void RegisterCloudScript( string name, Func<Dictionary<string, string>, object> function ) { cloudScripts[ name ] = function; }

		internal static void Clear()
		{
			accounts.Clear();
			userData.Clear();
			cloudScripts.Clear();
			loggedIn = null;
		}

		/// <summary>
		/// Calls are answered on the next engine frame from in-memory dictionaries rather than by a
		/// web request as in the PlayFab SDK, and every error gets HttpCode 400.
		/// </summary>
		static void Answer<T>( Func<T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback, bool needsLogin = true )
		{
			Engine.nextFrame.Add( () =>
			{
				T result;
				try
				{
					if ( needsLogin && loggedIn == null ) throw new PlayFabException( PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method" );
					result = work();
				}
				catch ( PlayFabException e )
				{
					if ( errorCallback != null ) errorCallback( new PlayFabError() { Error = e.code, HttpCode = 400, HttpStatus = "BadRequest", ErrorMessage = e.Message } );
					return;
				}
				if ( resultCallback != null ) resultCallback( result );
			} );
		}

		class PlayFabException : Exception
		{
			public readonly PlayFabErrorCode code;

			public PlayFabException( PlayFabErrorCode code, string message ) : base( message ) { this.code = code; }
		}

		/// <summary>
		/// Ignores TitleId and customData, whereas the SDK hands customData back on the result.
		/// </summary>
		public static void LoginWithCustomID( LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null )
		{
			Answer( () =>
			{
				bool created = false;
				if ( !accounts.ContainsKey( request.CustomId ) )
				{
					if ( !request.CreateAccount ) throw new PlayFabException( PlayFabErrorCode.AccountNotFound, "User not found" );
					accounts[ request.CustomId ] = Guid.NewGuid().ToString( "N" ).Substring( 0, 16 ).ToUpperInvariant();
					created = true;
				}
				loggedIn = accounts[ request.CustomId ];
				return new LoginResult() { PlayFabId = loggedIn, NewlyCreated = created };
			}, resultCallback, errorCallback, false );
		}

		public static void GetCloudScriptUrl( GetCloudScriptUrlRequest request, Action<GetCloudScriptUrlResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null )
		{
			// Answers with an empty result, whereas the SDK's result carries the cloud script Url.
			Answer( () => new GetCloudScriptUrlResult(), resultCallback, errorCallback );
		}

		public static void RunCloudScript( RunCloudScriptRequest request, Action<RunCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null )
		{
			Answer( () =>
			{
				if ( !cloudScripts.TryGetValue( request.ActionId, out var function ) ) throw new PlayFabException( PlayFabErrorCode.CloudScriptNotFound, "No cloud script named " + request.ActionId );
				// Runs a C# function that a test registered instead of server-side script. Params
				// reach it only as a Dictionary<string, string>, otherwise as null.
				return new RunCloudScriptResult() { Results = JToken.FromObject( function( request.Params as Dictionary<string, string> ) ) };
			}, resultCallback, errorCallback );
		}

		public static void UpdateUserData( UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null )
		{
			Answer( () =>
			{
				if ( !userData.ContainsKey( loggedIn ) ) userData[ loggedIn ] = new Dictionary<string, string>();
				foreach ( var pair in request.Data ?? new Dictionary<string, string>() ) userData[ loggedIn ][ pair.Key ] = pair.Value;
				foreach ( var key in request.KeysToRemove ?? new List<string>() ) userData[ loggedIn ].Remove( key );
				return new UpdateUserDataResult();
			}, resultCallback, errorCallback );
		}

		public static void GetUserData( GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null )
		{
			Answer( () =>
			{
				userData.TryGetValue( request.PlayFabId ?? loggedIn, out var data );
				return new GetUserDataResult()
				{
					Data = ( data ?? new Dictionary<string, string>() )
						.Where( pair => request.Keys == null || request.Keys.Contains( pair.Key ) )
						.ToDictionary( pair => pair.Key, pair => new UserDataRecord() { Value = pair.Value } )
				};
			}, resultCallback, errorCallback );
		}
	}
}

namespace PlayFab.ClientModels
{
	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool CreateAccount;
	}

	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
	}

	public class GetCloudScriptUrlRequest
	{
		public bool Testing;
	}

	public class GetCloudScriptUrlResult
	{
	}

	public class RunCloudScriptRequest
	{
		public string ActionId;
		public object Params;
	}

	public class RunCloudScriptResult
	{
		public object Results;
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
		public List<string> KeysToRemove;
	}

	public class UpdateUserDataResult
	{
	}

	public class GetUserDataRequest
	{
		public string PlayFabId;
		public List<string> Keys;
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UserDataRecord
	{
		public string Value;
	}
}

namespace PlayFab.Json
{
	public static class JsonConvert
	{
		public static T DeserializeObject<T>( string json ) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>( json ); }
	}
}

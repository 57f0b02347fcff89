// Stand-in for the Facebook SDK (Facebook.Unity): sign-in and payment service, held in memory. It
// answers on a later frame; the pay dialog answers unpaid unless a test's own call sets the next
// answer, and the Graph API answers from the payments it recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>( T result ) where T : IResult;

	public interface IResult
	{
		string RawResult { get; }
	}

	public interface IPayResult : IResult { }

	public interface ILoginResult : IResult { }

	public interface IGraphResult : IResult { }

	class Result : IPayResult, ILoginResult, IGraphResult
	{
		public string RawResult { get; set; }
	}

	public enum HttpMethod { GET }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; internal set; }

		public string TokenString { get; internal set; }
	}

	public static class FB
	{
		static readonly Dictionary<string, string> payments = new Dictionary<string, string>();
		static string nextPayStatus;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init( Action onInitComplete )
		{
			Engine.nextFrame.Add( () =>
			{
				IsInitialized = true;
				onInitComplete();
			} );
		}

		public static void ActivateApp() { }

		/// <summary>Signs a local user in.</summary>
		public static void LogInWithReadPermissions( IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback )
		{
			Engine.nextFrame.Add( () =>
			{
				AccessToken.CurrentAccessToken = new AccessToken() { UserId = "local-" + Environment.UserName, TokenString = Guid.NewGuid().ToString( "N" ) };
				callback( new Result() { RawResult = "{\"user_id\":\"" + AccessToken.CurrentAccessToken.UserId + "\"}" } );
			} );
		}

		/// <summary>A payment id with fields=actions gives its recorded status; anything else an error object.</summary>
		public static void API( string query, HttpMethod method, FacebookDelegate<IGraphResult> callback )
		{
			string id = query.Split( '?' )[ 0 ];
			string raw = payments.TryGetValue( id, out var status ) && query.Contains( "fields=actions" )
				? "{\"id\":\"" + id + "\",\"actions\":[{\"type\":\"charge\",\"status\":\"" + status + "\"}]}"
				: "{\"error\":{\"message\":\"Unsupported get request: " + id + "\",\"type\":\"GraphMethodException\",\"code\":100}}";
			Engine.nextFrame.Add( () => callback( new Result() { RawResult = raw } ) );
		}

		internal static void Clear()
		{
			payments.Clear();
			nextPayStatus = null;
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static class Canvas
		{
			/// <summary>For tests only: the next pay dialog answers with this status ("completed" or "initiated").</summary>
			public static void SetNextPayStatus( string status ) { nextPayStatus = status; }

			public static void Pay( string product, string action, int quantity, int? quantityMin, int? quantityMax,
				string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback )
			{
				string raw = "{\"cancelled\":true}";
				if ( nextPayStatus != null )
				{
					string paymentId = Guid.NewGuid().ToString( "N" );
					payments[ paymentId ] = nextPayStatus;
					raw = "{\"payment_id\":\"" + paymentId + "\",\"quantity\":\"" + quantity + "\",\"status\":\"" + nextPayStatus + "\"}";
					nextPayStatus = null;
				}
				Engine.nextFrame.Add( () => callback( new Result() { RawResult = raw } ) );
			}
		}
	}
}

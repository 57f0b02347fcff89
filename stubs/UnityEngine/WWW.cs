// Stand-in for the Unity engine's WWW: a real HTTP POST that a coroutine waits on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds( 30 ) };
		readonly Task task;

		/// <summary>
		/// Unlike Unity's WWW, this stub has only the constructor that posts data, and its requests
		/// time out after 30 seconds.
		/// </summary>
		public WWW( string url, byte[] postData, Dictionary<string, string> headers )
		{
			task = Send( url, postData, headers );
		}

		public string text { get; private set; } = "";

		public string error { get; private set; }

		public override bool keepWaiting { get { return !task.IsCompleted; } }

		async Task Send( string url, byte[] postData, Dictionary<string, string> headers )
		{
			try
			{
				var content = new ByteArrayContent( postData );
				foreach ( var header in headers ) content.Headers.TryAddWithoutValidation( header.Key, header.Value );
				var response = await client.PostAsync( url, content );
				text = await response.Content.ReadAsStringAsync();
				if ( !response.IsSuccessStatusCode ) error = (int) response.StatusCode + " " + response.ReasonPhrase;
			}
			catch ( Exception e )
			{
				error = e.Message;
			}
		}
	}
}

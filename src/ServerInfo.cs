/*
 * Shows an on-screen label that cycles through this device's IP addresses, with the port of a
 * CUDLR.Server found on a parent, changing every ten seconds. Without such a server the object
 * destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

using UnityEngine;
using UnityEngine.UI;

public class ServerInfo : MonoBehaviour
{
	[ SerializeField, Range( 0, 1 ) ]
	float m_uiLeftBorder	= .1f;

	[ SerializeField, Range( 0, 1 ) ]
	float m_uiBottomBorder	= .1f;

	[ SerializeField, Range( 0, 1 ) ]
	float m_uiWidth			= .5f;

	[ SerializeField, Range( 0, 1 ) ]
	float m_uiHeight		= .1f;

	string m_port			= null;

	string m_currentIP		= null;

	void Start()
	{
		var serverComponent = GetComponentInParent< CUDLR.Server >();
		if( serverComponent != null )
		{
			m_port = ":" + serverComponent.Port;
		}
		else
		{
			Destroy( gameObject );
		}

		StartCoroutine( LoopIPAddresses() );
	}

	IEnumerator LoopIPAddresses()
	{
		// Adds Network.player.ipAddress to the host's DNS addresses and drops duplicates; each
		// label then shows the address, the port and a position such as (1/2).
		var addresses = FindIPAddresses().Concat( new[] { Network.player.ipAddress } ).Distinct().ToArray();

		if( !addresses.Any() )
		{
			m_currentIP = "Console: no net conn";
			yield break;
		}

		while( true )
		{
			for( int ipIndex = 0; ipIndex < addresses.Length; ipIndex++ )
			{
				var ipAddress = addresses[ipIndex];
				m_currentIP = string.Format
					(
						"Console: {2}{3} ({0}/{1})",
						ipIndex + 1, addresses.Length,
						ipAddress, m_port
					);
				yield return new WaitForSeconds( 10.0f );
			}
		}
	}

	IEnumerable< string > FindIPAddresses()
	{
		// Returns an empty list when no network is available or when the DNS lookup throws.
		if( !NetworkInterface.GetIsNetworkAvailable() )
			return new string[0];
		try
		{
			var host = Dns.GetHostEntry( Dns.GetHostName() );
			return host.AddressList.Select( ( ip ) => ip.ToString() );
		}
		catch
		{
			return new string[0];
		}
	}

	void OnGUI()
	{
		var prevColor = GUI.color;
		GUI.color = Color.black;

		var left = m_uiLeftBorder * Screen.width;
		// Measured up from the bottom: a bottom border of 0.1 on a screen 1000 pixels high puts
		// the label's top at 900.
		var top = Screen.height - m_uiBottomBorder * Screen.height;
		var width = Screen.width * m_uiWidth;
		var height = Screen.height * m_uiHeight;
		var r = new Rect( left, top, width, height );

		GUI.Label( r, m_currentIP );

		GUI.color = prevColor;
	}
}

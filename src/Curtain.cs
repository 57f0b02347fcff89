using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A full-screen cover. It fades down while any request's token is live, and rises once every
/// one of them is cancelled.
/// </summary>
[ RequireComponent( typeof( CanvasGroup ) ) ]
public class Curtain : MonoBehaviour
{
	public enum Drop
	{
		Fade
	}

	[ SerializeField ] float fadeSeconds = 0.25f;

	List< CancellationToken > downRequests = new List< CancellationToken >();

	public bool IsCurtainFullyDown { get { return GetComponent< CanvasGroup >().alpha >= 1f; } }
	public bool IsCurtainFullyUp { get { return GetComponent< CanvasGroup >().alpha <= 0f; } }

	public void RequestCurtainDownUntil( CancellationToken token, Drop drop )
	{
		downRequests.Add( token );
	}

	void Update()
	{
		downRequests.RemoveAll( token => token.IsCancelled );
		var group = GetComponent< CanvasGroup >();
		var step = Time.deltaTime / fadeSeconds;
		group.alpha = Math.Max( 0f, Math.Min( 1f, group.alpha + ( downRequests.Count > 0 ? step : -step ) ) );
	}
}

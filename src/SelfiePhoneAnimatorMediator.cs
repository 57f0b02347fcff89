/*
 * Attaches a phone to a bear's phone bone, triggers its flash animation when the bear reaches its
 * selfie pose, and passes the flash on to the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class SelfiePhoneAnimatorMediator : MonoBehaviour
{
	event Action Flashed;

	public void TakeSelfieOn( AlphaBear bear, Action onFlash )
	{
		transform.SetParent( bear.phoneBone, false );

		var phoneAnim = GetComponent< Animator >();

		var bearAnimMediator = bear.GetComponent< BearAnimationMediator >();
		bearAnimMediator.SelfiePosed += () => phoneAnim.SetTrigger( "on-flash" );
		bearAnimMediator.EnableSelfie();

		Flashed += onFlash;
	}

	void OnFlash()
	{
		if ( Flashed != null )
			Flashed();
	}
}

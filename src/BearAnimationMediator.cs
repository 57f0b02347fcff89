using System;
using UnityEngine;

/// <summary>
/// Drives a bear's animator. OnSelfiePose is the animation event sent when the selfie pose is
/// reached.
/// </summary>
public class BearAnimationMediator : MonoBehaviour
{
	public event Action SelfiePosed;

	public void EnableSelfie()
	{
		GetComponent< Animator >().SetBool( "selfie", true );
	}

	void OnSelfiePose()
	{
		if ( SelfiePosed != null )
			SelfiePosed();
	}
}

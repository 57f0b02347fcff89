/*
 * Counts a Text label up from zero to a target score along an easing curve, showing the number
 * followed by "pts". Setting Target to a new value restarts the counting coroutine, which runs for
 * duration seconds of unscaled time, and enabling the component resets both values to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[ RequireComponent( typeof( Text ) ) ]
public class ScoreTicker : MonoBehaviour
{
	[ SerializeField ] private AnimationCurve easing;
	[ SerializeField ] private float duration;

	private int target;
	public int Target
	{
		get { return target; }
		set
		{
			if ( target == value ) return;
			target = value;

			StopAllCoroutines();
			StartCoroutine( TickScore() );
		}
	}

	private Text textOut;
	
	private void Awake()
	{
		textOut = GetComponent< Text >();
	}

	private void OnEnable()
	{
		target = 0;
		Current = 0;
	}
	
	/// <summary>
	/// Starts at -1 so that the Current = 0 in OnEnable passes the equality check and writes
	/// "0pts".
	/// </summary>
	private int current = -1;
	private int Current
	{
		get { return current; }
		set
		{
			if ( current == value ) return;
			current = value;

			textOut.text = value + "pts";
		}
	}

	private IEnumerator TickScore()
	{
		Current = 0;

		var startTime = Time.unscaledTime;
		var endTime = startTime + duration;
		while ( Time.unscaledTime <= endTime )
		{
			var normalisedT = ( Time.unscaledTime - startTime ) / duration;
			var currentEasing = easing.Evaluate( normalisedT );

			Current = Mathf.FloorToInt( Mathf.Lerp( 0f, Target, currentEasing ) );
			yield return null;
		}

		// Lands exactly on the target, because the floored, eased value of the last loop frame can
		// fall short of it.
		Current = target;
	}
}

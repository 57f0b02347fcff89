using UnityEngine;

/// <summary>
/// Gives tweens an alpha to animate, forwarded to this object's CanvasGroup.
/// </summary>
public class CanvasGroupTweener : MonoBehaviour
{
	public float alpha
	{
		get { return GetComponent< CanvasGroup >().alpha; }
		set { GetComponent< CanvasGroup >().alpha = value; }
	}
}

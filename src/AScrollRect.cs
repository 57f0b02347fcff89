using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A horizontal scroll list: its normalised position places the content across the part of it
/// that does not fit in this view.
/// </summary>
public class AScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	public RectTransform content;
	public float elasticity = 0.1f;

	float normalisedXPosition;

	public bool IsScrolling { get; private set; }

	public float NormalisedXPosition
	{
		get { return normalisedXPosition; }
		set
		{
			normalisedXPosition = value;
			var overflow = Mathf.Max( 0f, content.sizeDelta.x - ( (RectTransform)transform ).sizeDelta.x );
			content.offsetMin = new Vector2( -value * overflow, content.offsetMin.y );
		}
	}

	public void OnBeginDrag( PointerEventData eventData )
	{
		IsScrolling = true;
	}

	public void OnEndDrag( PointerEventData eventData )
	{
		IsScrolling = false;
	}
}

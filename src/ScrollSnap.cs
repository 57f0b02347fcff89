/*
 * Snaps a horizontal scroll view to evenly spaced notches, one per child of the content except the
 * last. Awake wraps whichever scroll rect component is present in a Scroller adapter. While no
 * drag is in progress, FixedUpdate rounds the normalised position to the nearest notch, reports
 * its index through CurrentNotchIndexChanged, and pulls the view toward that notch by the
 * scroller's elasticity on each physics step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class ScrollSnap : MonoBehaviour
{
	abstract class Scroller
	{
		public abstract RectTransform Content { get; }
		public abstract bool IsScrolling { get; }
		public abstract float NormalisedXPosition { get; set; }
		public abstract float Elasticity { get; }
	}

	class AScroller : Scroller
	{
		readonly AScrollRect rect;

		public AScroller( AScrollRect r )
		{
			rect = r;
		}

		public override RectTransform Content
		{
			get { return rect.content; }
		}

		public override bool IsScrolling
		{
			get { return rect.IsScrolling; }
		}

		public override float NormalisedXPosition
		{
			get { return rect.NormalisedXPosition; }
			set { rect.NormalisedXPosition = value; }
		}

		public override float Elasticity
		{
			get { return rect.elasticity; }
		}
	}

	class UScroller : Scroller
	{
		readonly ScrollRect rect;
		/// <summary>
		/// Tracks drag state through the BeginDrag and EndDrag triggers added in the constructor.
		/// </summary>
		bool isScrolling;

		public UScroller( ScrollRect u )
		{
			rect = u;

			var events = rect.gameObject.AddComponent< EventTrigger >();
			var beginDrag = new EventTrigger.TriggerEvent();
			beginDrag.AddListener( ( evtData ) => OnDragBegin() );
			var endDrag = new EventTrigger.TriggerEvent();
			endDrag.AddListener( ( evtData ) => OnDragEnd() );
			events.triggers = new System.Collections.Generic.List<EventTrigger.Entry>()
			{
				new EventTrigger.Entry() { callback = beginDrag, eventID = EventTriggerType.BeginDrag },
				new EventTrigger.Entry() { callback = endDrag, eventID = EventTriggerType.EndDrag }
			};
		}

		public override RectTransform Content
		{
			get { return rect.content; }
		}

		public override bool IsScrolling
		{
			get { return isScrolling; }
		}

		public override float NormalisedXPosition
		{
			get { return rect.horizontalNormalizedPosition; }
			set { rect.horizontalNormalizedPosition = value; }
		}

		public override float Elasticity
		{
			get { return rect.elasticity; }
		}

		void OnDragBegin()
		{
			isScrolling = true;
		}

		void OnDragEnd()
		{
			isScrolling = false;
		}
	}

	Scroller scroller;
	int currentNotchIndex;

	public event Action< int > CurrentNotchIndexChanged;

	public int CurrentNotchIndex
	{
		get { return currentNotchIndex; }

		set
		{
			if ( currentNotchIndex == value )
				return;

			currentNotchIndex = value;

			if ( CurrentNotchIndexChanged != null )
				CurrentNotchIndexChanged( value );
		}
	}

	public int GetNotchIndexOf< T >( T instanceComponent ) where T : Component
	{
		// Skips the last child, to match the notch count in FixedUpdate; returns -1 when no
		// earlier child holds the component.
		for ( int i = 0, cnt = scroller.Content.childCount - 1; i < cnt; i++ )
		{
			var childRoot = scroller.Content.GetChild( i );
			var childComponent = childRoot.GetComponentInChildren< T >();
			if ( childComponent == instanceComponent )
				return i;
		}
		return -1;
	}

	void Awake()
	{
		var aRect = GetComponent< AScrollRect >();
		if ( aRect != null )
			scroller = new AScroller( aRect );

		var uRect = GetComponent< ScrollRect >();
		// If both components are present, the ScrollRect adapter wins because it is assigned last.
		if ( uRect != null )
			scroller = new UScroller( uRect );
	}

	void FixedUpdate()
	{
		if ( scroller.IsScrolling )
			return;

		var notchCount = scroller.Content.childCount - 1;

		if ( notchCount <= 0 )
			return;

		// The normalised distance between notches: 5 notches give 0.25. One notch would divide by
		// zero here, so it gets width 1 instead.
		var notchWidth = ( 1f / ( notchCount - 1 ) );
		if ( notchCount == 1 )
			notchWidth = 1f;
		var currentNormalisedPosition = scroller.NormalisedXPosition;

		// E.g. position 0.6 with width 0.25 gives a ratio of 2.4; its offset of 0.4 is under half,
		// so the notch is 2.
		var currentNormalisedToNotchRatio = currentNormalisedPosition / notchWidth;
		var roundedDownRatio = Mathf.Floor( currentNormalisedToNotchRatio );
		var ratioOffset = currentNormalisedToNotchRatio - roundedDownRatio;
		var roundedRatio = ( ratioOffset < 0.5f ) ? roundedDownRatio : ( roundedDownRatio + 1 );
		CurrentNotchIndex = (int)roundedRatio;

		// Only positions strictly inside the ends are pulled. Each step moves part of the way,
		// e.g. elasticity 0.1 moving from 0.6 toward 0.5 sets 0.59.
		if ( currentNormalisedPosition > 0f && currentNormalisedPosition < 1f )
		{
			var normalisedRatio = roundedRatio * notchWidth;
			var normalisedOffset = normalisedRatio - currentNormalisedPosition;
			var pullPosition = currentNormalisedPosition + ( normalisedOffset * scroller.Elasticity );
			scroller.NormalisedXPosition = pullPosition;
		}
	}
}

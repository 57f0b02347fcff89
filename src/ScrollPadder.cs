/*
 * Centres a layout group's content inside a wider rect by giving it equal left and right padding,
 * once per enable.
 */
using UnityEngine;
using UnityEngine.UI;

class ScrollPadder : MonoBehaviour
{
	[ SerializeField ] LayoutGroup layoutToPad;
	[ SerializeField ] RectTransform spaceToFill;

	int dirtyCount;

	void OnEnable()
	{
		layoutToPad.padding.left = layoutToPad.padding.right = 0;

		// Update counts this down, so the padding is measured on the second frame after enabling;
		// after that the count stays at -1.
		dirtyCount = 2;
	}

	void Update()
	{
		dirtyCount = Mathf.Max( -1, dirtyCount - 1 );
		if ( dirtyCount != 0 )
			return;

		var fillerWidth = spaceToFill.sizeDelta.x;
		var paddedWidth = ( layoutToPad.transform as RectTransform ).sizeDelta.x;

		// E.g. a filler of 800 and content of 500 give 150 on each side; content wider than the
		// filler gets 0.
		var horizontalPadding =
			Mathf.Max(
				0,
				Mathf.FloorToInt( ( fillerWidth - paddedWidth ) / 2f ) );

		var existingPadding = layoutToPad.padding;
		var newPadding = new RectOffset( horizontalPadding, horizontalPadding, existingPadding.top, existingPadding.bottom );
		layoutToPad.padding = newPadding;
	}
}

using UnityEngine;
using UnityEngine.UI;

class PlatformDependentImage : MonoBehaviour
{
	[SerializeField]
	Image target;

	[SerializeField]
	SpriteRenderer targetSprite;

	[SerializeField]
	Sprite iOSSprite;

	[SerializeField]
	Sprite androidSprite;

	[SerializeField]
	Sprite webSprite;

	[SerializeField]
	Sprite otherSprite;

	void Awake()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		// Unity's overloaded == reports destroyed objects as null, so this stops work on a
		// destroyed component.
		if (this == null || gameObject == null)
			return;

		Image targetImage = target ?? GetComponent<Image>();
		SpriteRenderer targetSpriteRenderer = targetSprite ?? GetComponent<SpriteRenderer>();
		if (targetImage == null && targetSpriteRenderer == null)
			return;

		// Only androidSprite is applied, and an Image wins over a SpriteRenderer. With no
		// androidSprite the current sprite stays.
		if (!androidSprite)
			return;

		if (targetImage)
		{
			targetImage.sprite = androidSprite;
		}
		else
		{
			targetSpriteRenderer.sprite = androidSprite;
		}
	}
}

/*
 * On Awake, picks the sprite set for the running platform (iOS, Android, WebGL, or the fallback
 * for any other) and puts it on an Image or SpriteRenderer. These are taken from the serialized
 * fields or else from components on the same GameObject.
 */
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
		if (this == null || gameObject == null)
			return;

		// An unset field falls back to a component found on this GameObject.
		Image targetImage = target ?? GetComponent<Image>();
		SpriteRenderer targetSpriteRenderer = targetSprite ?? GetComponent<SpriteRenderer>();
		if (targetImage == null && targetSpriteRenderer == null)
			return;

		// The running platform's sprite is applied, and an Image wins over a SpriteRenderer. With
		// no sprite for the platform the current sprite stays.
		Sprite platformSprite = otherSprite;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			platformSprite = iOSSprite;
		else if (Application.platform == RuntimePlatform.Android)
			platformSprite = androidSprite;
		else if (Application.platform == RuntimePlatform.WebGLPlayer)
			platformSprite = webSprite;

		// Unity's bool conversion is false for a null sprite, so an unassigned platform sprite
		// leaves the target unchanged.
		if (!platformSprite)
			return;

		if (targetImage)
		{
			targetImage.sprite = platformSprite;
		}
		else
		{
			targetSpriteRenderer.sprite = platformSprite;
		}
	}
}

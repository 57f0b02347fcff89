/*
 * Sets a RectTransform's left offset from the screen aspect. It keeps the authored left inset
 * while width/height is below wideAspectRatio and sets it to zero otherwise, and it reruns on
 * enable and on each resolution change.
 */
using UnityEngine;

class Pillarboxer : MonoBehaviour
{
	[SerializeField]
	RectTransform zeroLeftOnWide;

	float narrowLeft;

	[Range(0.0f, 1.0f)]
	[SerializeField]
	float wideAspectRatio = 0.7f;

	void Awake()
	{
		SingletonBehaviour<AlphaGame>.Instance.ResolutionChanged += OnResChange;

		// Captured once before OnResChange can overwrite it, since Awake runs before OnEnable.
		narrowLeft = zeroLeftOnWide.offsetMin.x;
	}

	void OnDestroy()
	{
		if (SingletonBehaviour<AlphaGame>.HasInstance)
		{
			SingletonBehaviour<AlphaGame>.Instance.ResolutionChanged -= OnResChange;
		}
	}

	void OnEnable()
	{
		OnResChange();
	}

	void OnResChange()
	{
		float aspect = (float)Screen.width / Screen.height;
		// 1080x1920 gives 0.5625 < 0.7, narrow, so the inset is kept; 1536x2048 gives 0.75, so it
		// is zeroed.
		bool isNarrow = aspect < wideAspectRatio;

		float newLeft = isNarrow ? narrowLeft : 0.0f;

		Debug.Log("new left: " + newLeft + " on aspect " + aspect);

		zeroLeftOnWide.offsetMin = new Vector2(newLeft, zeroLeftOnWide.offsetMin.y);
	}
}

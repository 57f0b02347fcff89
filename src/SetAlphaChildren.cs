/*
 * Pushes one alpha value onto every child Text, Image and SpriteRenderer that lacks a DontSetAlpha
 * component. It does so only when the alpha changes or an IsometricSorter reports a free update.
 * Sprites take spriteCol with that alpha, while Text and Image keep their own colour.
 */
using UnityEngine;
using UnityEngine.UI;
using VeldeNia.Common;

public class SetAlphaChildren : MonoBehaviour
{
	[ Range( 0f, 1f ) ]
	public float alpha = 1f;

	/// <summary>
	/// -1 lies outside the 0 to 1 range, so setting lastAlpha to it forces the next LateUpdate to
	/// apply the alpha again.
	/// </summary>
	float lastAlpha = -1f;

	float startAlpha;
	IsometricSorter sorter;

	Color spriteCol;

	void Awake()
	{
		// used by pooled fx to reset themselves
		startAlpha = alpha;
		sorter = GetComponent< IsometricSorter >();
		}

	void OnEnable()
	{
		// This forces-changes-alpha
		lastAlpha = -1f;

		spriteCol = Color.white;
		LateUpdate();
		}

	void OnSpawned()
	{
		alpha = startAlpha;
	}

	public void ForceSpriteCol( Color newSpriteCol )
	{
		spriteCol = newSpriteCol;
		alpha = 1f;
		lastAlpha = -1f;
	}

	public void ResetSpriteCol()
	{
		spriteCol = Color.white;
		// Leaves every affected child fully transparent after the next LateUpdate.
		alpha = 0f;
		lastAlpha = -1f;
	}

	void LateUpdate()
	{
		var needsColorChange = sorter != null && sorter.WasFreeUpdated;
		if ( alpha != lastAlpha || needsColorChange )
		{
			var uiTexts = GetComponentsInChildren< Text >();
			foreach ( var uiText in uiTexts )
			{
				if ( uiText.GetComponent< DontSetAlpha >() != null )
					continue;
				uiText.color = uiText.color.SetA( alpha );
			}

			// With a sorter, only its renderer list is changed; without one, all child
			// SpriteRenderers are searched.
			if ( sorter != null )
			{
				var renderers = sorter.Renderers;
				for ( var i = 0; i < renderers.Count; i++ )
				{
					var renderer = renderers[ i ];
					if ( renderer is SpriteRenderer && renderer.GetComponent< DontSetAlpha >() == null )
					{
						( (SpriteRenderer) renderer ).color = spriteCol.SetA( alpha );
					}
				}
			}
			else
			{
				var spriteRenderers = GetComponentsInChildren< SpriteRenderer >();
				foreach ( var spriteRenderer in spriteRenderers )
				{
					if ( spriteRenderer.GetComponent< DontSetAlpha >() != null )
						continue;
					spriteRenderer.color = spriteCol.SetA( alpha );
				}
			}

			var uiImages = GetComponentsInChildren< Image >();
			foreach ( var uiImage in uiImages )
			{
				if ( uiImage.GetComponent< DontSetAlpha >() != null )
					continue;
				uiImage.color = uiImage.color.SetA( alpha );
			}

			lastAlpha = alpha;
		}
	}
}

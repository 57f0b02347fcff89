using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the list of sprite renderers below it that it orders. WasFreeUpdated is true on a frame
/// when that list had to be gathered again because the children changed.
/// </summary>
public class IsometricSorter : MonoBehaviour
{
	List< Renderer > renderers = new List< Renderer >();

	public IList< Renderer > Renderers { get { return renderers; } }
	public bool WasFreeUpdated { get; private set; }

	void Awake()
	{
		renderers.AddRange( GetComponentsInChildren< SpriteRenderer >() );
	}

	void Update()
	{
		var found = GetComponentsInChildren< SpriteRenderer >();
		WasFreeUpdated = found.Length != renderers.Count;
		if ( WasFreeUpdated )
			renderers = new List< Renderer >( found );
	}
}

using UnityEngine;

/// <summary>
/// The board's tiles and pieces, all children of this object.
/// </summary>
public class BoardElements : MonoBehaviour
{
	public void DisappearAll()
	{
		for ( int i = 0; i < transform.childCount; i++ )
			transform.GetChild( i ).gameObject.SetActive( false );
	}
}

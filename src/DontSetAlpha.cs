using UnityEngine;

/// <summary>
/// Marks an object whose alpha SetAlphaChildren leaves alone.
/// </summary>
public class DontSetAlpha : MonoBehaviour
{
}

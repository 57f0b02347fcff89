/*
 * A bear whose phone bone is a child transform set at build.
 */
using UnityEngine;

public class AlphaBear : MonoBehaviour
{
	public Transform phoneBone;
}

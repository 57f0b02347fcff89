/*
 * Gives scene-wide access, through SingletonBehaviour, to the egg-award audio source.
 */
using UnityEngine;

public class SoundManager : SingletonBehaviour< SoundManager >
{
	public AudioSource EggAwarded;
}

// Stand-in for the Unity engine (UnityEngine): the built-in components the scripts use, plain
// records of what was set on them (art is a blank placeholder).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Renderer : Component
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
	}

	/// <summary>Records the parameters set; animation events are the host's to send.</summary>
	public class Animator : Behaviour
	{
		internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetTrigger( string name ) { parameters[ name ] = "trigger"; }

		public void SetBool( string name, bool value ) { parameters[ name ] = value; }
	}
}

// Stand-in for the Unity engine's UI (UnityEngine.UI): graphics, text, images, buttons, layout
// padding and scroll rects, holding what is set on them.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Button : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class LayoutGroup : MonoBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public float elasticity = 0.1f;
		public float horizontalNormalizedPosition { get; set; }
	}
}

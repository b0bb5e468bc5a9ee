// Stand-in for the Unity engine's UI (not rebuilt): graphics and buttons that keep what is set.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text;
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;

		public void SetNativeSize()
		{
			if (sprite)
				((RectTransform)transform).sizeDelta = sprite.rect.size;
		}
	}

	public class RawImage : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}
}

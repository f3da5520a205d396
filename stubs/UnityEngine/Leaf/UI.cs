// Stand-in for Unity UI's components (UnityEngine.UI; the engine is not available here): they only keep the values set on them.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		Material ownMaterial;

		public Color color { get; set; } = Color.white;

		public Material material
		{
			get
			{
				if (ownMaterial == null)
					ownMaterial = new Material();
				return ownMaterial;
			}
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";

		// No fonts here: each line of the text is 20 units high, no wrapping.
		public float preferredHeight
		{
			get
			{
				if (string.IsNullOrEmpty(text))
					return 0f;
				return text.Split('\n').Length * 20f;
			}
		}
	}

	public class Image : MaskableGraphic
	{
	}

	public class RawImage : MaskableGraphic
	{
	}

	public class LayoutElement : MonoBehaviour
	{
		public float minHeight { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	public class GraphicRaycaster : MonoBehaviour
	{
	}

	public class CanvasScaler : MonoBehaviour
	{
		public float matchWidthOrHeight { get; set; }
	}
}

// Stand-in for the Unity engine: GUIText, a holder of what the scripts set.
namespace UnityEngine
{
	public class GUIText : GUIElement
	{
		public string text;
		public Font font;
		public int fontSize;
		public TextAlignment alignment;
		public Vector2 pixelOffset;
		Material fontMaterial;

		public Material material
		{
			get { return fontMaterial ?? (fontMaterial = new Material((Shader)null)); }
			set { fontMaterial = value; }
		}
	}

	public enum TextAlignment
	{
		Left
	}
}

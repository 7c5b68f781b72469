// Stand-in for UnityEngine.GUIStyle and UnityEngine.GUIStyleState (Unity engine): look of an immediate-mode control.
namespace UnityEngine
{
	public sealed class GUIStyle
	{
		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
				return;
			normal.textColor = other.normal.textColor;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			font = other.font;
		}

		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public Font font { get; set; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}
}

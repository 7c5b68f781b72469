// Stand-in for UnityEngine.TextMesh (Unity engine): 3D text; keeps its text and look, draws nothing.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Color color { get; set; } = Color.white;
	}
}

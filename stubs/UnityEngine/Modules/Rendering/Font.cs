// Stand-in for UnityEngine.Font (Unity engine): a named font; glyphs are not rendered.
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font() { name = ""; }

		public Font(string name) { this.name = name; }

		public Material material { get; set; }
		public int fontSize { get { return 0; } }
		public bool dynamic { get { return true; } }

		public static Font CreateDynamicFontFromOSFont(string fontname, int size)
		{
			return new Font(fontname);
		}
	}
}

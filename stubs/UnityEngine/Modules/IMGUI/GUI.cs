// Stand-in for UnityEngine.GUI (Unity engine): immediate-mode GUI calls draw nothing; buttons are never pressed and
// text fields return their text.
namespace UnityEngine
{
	public static class GUI
	{
		private static GUISkin _skin;

		public delegate void WindowFunction(int id);

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }

		public static GUISkin skin
		{
			get
			{
				if (_skin == null)
					_skin = new GUISkin();
				return _skin;
			}
			set { _skin = value; }
		}

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, GUIStyle style) { return text; }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
		public static string GetNameOfFocusedControl() { return ""; }
	}
}

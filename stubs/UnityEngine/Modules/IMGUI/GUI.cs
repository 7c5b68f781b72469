// Stand-in for UnityEngine.GUI (Unity engine): immediate-mode GUI calls draw nothing (Host.GuiTexts keeps the pass's
// texts); a button is pressed by Devices.PressGuiButton, a text field gets the typed text (Input.inputString).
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

		public static void Label(Rect position, string text) { StandIn.Host.GuiTexts.Add(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }
		public static bool Button(Rect position, string text) { Label(position, text); return StandIn.Devices.TakeGuiButton(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static string TextField(Rect position, string text) { return text + Input.inputString; }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text); }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
		public static string GetNameOfFocusedControl() { return ""; }
	}
}

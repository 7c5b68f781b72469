// Stand-in for UnityEngine.GUILayout (Unity engine): automatic-layout GUI calls; nothing is drawn (labels go to Host.GuiTexts); a window runs its function.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { func(id); return screenRect; }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { StandIn.Host.GuiTexts.Add(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(text, options); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
	}
}

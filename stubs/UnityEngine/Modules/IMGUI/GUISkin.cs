// Stand-in for UnityEngine.GUISkin (Unity engine): the styles of the immediate-mode controls.
namespace UnityEngine
{
	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
	}
}

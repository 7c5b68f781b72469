// Stand-in for UnityEngine.GUIStyleState (Unity engine): text colour and background of a GUI style state.
namespace UnityEngine
{
	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}
}

// Stand-in for UnityEngine.GUILayoutOption (Unity engine): a layout hint of an automatic-layout GUI call.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}
}

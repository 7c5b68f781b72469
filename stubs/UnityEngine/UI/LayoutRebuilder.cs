// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity engine): layout rebuild requests; no layout pass runs here, so they are no-ops.
namespace UnityEngine.UI
{
	public class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}

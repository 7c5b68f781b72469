// Stand-in for UnityEngine.UI.VerticalLayoutGroup (Unity engine): a column layout; settings kept as state.
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}

// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (Unity engine): a row layout; settings kept as state.
namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}

// Stand-in for UnityEngine.WaitForEndOfFrame (Unity engine): coroutine wait until the end of the frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}

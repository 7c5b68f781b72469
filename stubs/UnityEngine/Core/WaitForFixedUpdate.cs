// Stand-in for UnityEngine.WaitForFixedUpdate (Unity engine): coroutine wait until the next fixed step (next frame here).
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}

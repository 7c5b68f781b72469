// Stand-in for UnityEngine.YieldInstruction (Unity engine): base of the built-in coroutine waits.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}

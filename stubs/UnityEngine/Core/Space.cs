// Stand-in for UnityEngine.Space (Unity engine): world or local space for Transform moves.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}

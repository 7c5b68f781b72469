// Stand-in for UnityEngine.EventSystems.MoveDirection (Unity engine): the direction of a navigation move.
namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None
	}
}

// Stand-in for UnityEngine.EventSystems.IEventSystemHandler (Unity engine): base of every event handler interface.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}

// Stand-in for UnityEngine.EventSystems.IMoveHandler (Unity engine): receiver of the OnMove event.
namespace UnityEngine.EventSystems
{
	public interface IMoveHandler : IEventSystemHandler
	{
		void OnMove(AxisEventData eventData);
	}
}

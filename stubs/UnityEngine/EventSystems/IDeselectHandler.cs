// Stand-in for UnityEngine.EventSystems.IDeselectHandler (Unity engine): receiver of the OnDeselect event.
namespace UnityEngine.EventSystems
{
	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}
}

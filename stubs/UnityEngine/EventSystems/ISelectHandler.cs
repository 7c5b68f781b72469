// Stand-in for UnityEngine.EventSystems.ISelectHandler (Unity engine): receiver of the OnSelect event.
namespace UnityEngine.EventSystems
{
	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}
}

// Stand-in for UnityEngine.EventSystems.IDragHandler (Unity engine): receiver of the OnDrag event.
namespace UnityEngine.EventSystems
{
	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}
}

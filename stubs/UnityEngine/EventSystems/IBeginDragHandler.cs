// Stand-in for UnityEngine.EventSystems.IBeginDragHandler (Unity engine): receiver of the OnBeginDrag event.
namespace UnityEngine.EventSystems
{
	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}
}

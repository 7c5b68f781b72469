// Stand-in for UnityEngine.EventSystems.IEndDragHandler (Unity engine): receiver of the OnEndDrag event.
namespace UnityEngine.EventSystems
{
	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}

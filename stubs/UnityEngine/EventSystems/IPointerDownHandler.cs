// Stand-in for UnityEngine.EventSystems.IPointerDownHandler (Unity engine): receiver of the OnPointerDown event.
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}

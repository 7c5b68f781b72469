// Stand-in for UnityEngine.EventSystems.IPointerUpHandler (Unity engine): receiver of the OnPointerUp event.
namespace UnityEngine.EventSystems
{
	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}

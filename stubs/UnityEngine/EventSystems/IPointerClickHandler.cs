// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (Unity engine): receiver of the OnPointerClick event.
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

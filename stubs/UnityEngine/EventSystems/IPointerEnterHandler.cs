// Stand-in for UnityEngine.EventSystems.IPointerEnterHandler (Unity engine): receiver of the OnPointerEnter event.
namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}
}

// Stand-in for UnityEngine.EventSystems.IPointerExitHandler (Unity engine): receiver of the OnPointerExit event.
namespace UnityEngine.EventSystems
{
	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}
}

// Stand-in for UnityEngine.EventSystems.IInitializePotentialDragHandler (Unity engine): receiver of the OnInitializePotentialDrag event.
namespace UnityEngine.EventSystems
{
	public interface IInitializePotentialDragHandler : IEventSystemHandler
	{
		void OnInitializePotentialDrag(PointerEventData eventData);
	}
}

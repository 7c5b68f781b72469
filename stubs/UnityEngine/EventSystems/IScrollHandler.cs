// Stand-in for UnityEngine.EventSystems.IScrollHandler (Unity engine): receiver of the OnScroll event.
namespace UnityEngine.EventSystems
{
	public interface IScrollHandler : IEventSystemHandler
	{
		void OnScroll(PointerEventData eventData);
	}
}

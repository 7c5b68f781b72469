// Stand-in for UnityEngine.EventSystems.IDropHandler (Unity engine): receiver of the OnDrop event.
namespace UnityEngine.EventSystems
{
	public interface IDropHandler : IEventSystemHandler
	{
		void OnDrop(PointerEventData eventData);
	}
}

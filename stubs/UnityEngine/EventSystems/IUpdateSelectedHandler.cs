// Stand-in for UnityEngine.EventSystems.IUpdateSelectedHandler (Unity engine): receiver of the OnUpdateSelected event.
namespace UnityEngine.EventSystems
{
	public interface IUpdateSelectedHandler : IEventSystemHandler
	{
		void OnUpdateSelected(BaseEventData eventData);
	}
}

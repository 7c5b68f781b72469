// Stand-in for UnityEngine.EventSystems.ICancelHandler (Unity engine): receiver of the OnCancel event.
namespace UnityEngine.EventSystems
{
	public interface ICancelHandler : IEventSystemHandler
	{
		void OnCancel(BaseEventData eventData);
	}
}

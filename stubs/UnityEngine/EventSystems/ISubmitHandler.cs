// Stand-in for UnityEngine.EventSystems.ISubmitHandler (Unity engine): receiver of the OnSubmit event.
namespace UnityEngine.EventSystems
{
	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}
}

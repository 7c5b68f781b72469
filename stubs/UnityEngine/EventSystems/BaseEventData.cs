// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity engine): event data bound to an EventSystem.
namespace UnityEngine.EventSystems
{
	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		internal EventSystem currentEventSystem
		{
			get { return m_EventSystem; }
		}

		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set
			{
				if (m_EventSystem != null)
					m_EventSystem.SetSelectedGameObject(value, this);
			}
		}
	}
}

// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine): the current event system, selection, and UI raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		// Enabled event systems, in the order they were enabled; the first is current (as in Unity).
		private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

		// Every event system awake and not destroyed, enabled or not (to tell "UI input switched off" from "no event system").
		private static readonly List<EventSystem> s_Awake = new List<EventSystem>();

		[NonSerialized] private GameObject m_FirstSelected;

		[SerializeField]
		private bool m_sendNavigationEvents = true;

		[SerializeField]
		private int m_DragThreshold = 10;

		[NonSerialized] private GameObject m_CurrentSelected;
		[NonSerialized] private bool m_SelectionGuard;
		[NonSerialized] private BaseEventData m_DummyData;

		public static EventSystem current
		{
			get
			{
				m_EventSystems.RemoveAll(es => es == null);
				return m_EventSystems.Count > 0 ? m_EventSystems[0] : null;
			}
			set
			{
				int index = m_EventSystems.IndexOf(value);
				if (index >= 0)
				{
					m_EventSystems.RemoveAt(index);
					m_EventSystems.Insert(0, value);
				}
			}
		}

		public bool sendNavigationEvents
		{
			get { return m_sendNavigationEvents; }
			set { m_sendNavigationEvents = value; }
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public GameObject firstSelectedGameObject
		{
			get { return m_FirstSelected; }
			set { m_FirstSelected = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public bool alreadySelecting
		{
			get { return m_SelectionGuard; }
		}

		public bool isFocused
		{
			get { return true; }
		}

		private BaseEventData baseEventDataCache
		{
			get
			{
				if (m_DummyData == null)
					m_DummyData = new BaseEventData(this);
				return m_DummyData;
			}
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			try
			{
				if (selected == m_CurrentSelected)
					return;
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
				m_CurrentSelected = selected;
				ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			}
			finally
			{
				m_SelectionGuard = false;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, baseEventDataCache);
		}

		// No screen is drawn, so a raycast finds only the object the host's pointer is on (UnityEngine.StandIn.Pointer), if any.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			GameObject over = StandIn.Pointer.OverUIObject;
			if (over != null)
			{
				raycastResults.Add(new RaycastResult
				{
					gameObject = over,
					worldPosition = over.transform.position,
					worldNormal = Vector3.back,
					screenPosition = eventData != null ? eventData.position : Vector2.zero
				});
			}
		}

		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(-1);
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return StandIn.Pointer.OverUIObject != null;
		}

		// True when no event system is enabled but one on an active object was switched off (the game blocks UI input this way).
		internal static bool InputSwitchedOff
		{
			get
			{
				if (current != null)
					return false;
				s_Awake.RemoveAll(es => es == null);
				return s_Awake.Exists(es => es.gameObject.activeInHierarchy && !es.enabled);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (!s_Awake.Contains(this))
				s_Awake.Add(this);
		}

		protected override void OnDestroy()
		{
			s_Awake.Remove(this);
			m_EventSystems.Remove(this);
			base.OnDestroy();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!m_EventSystems.Contains(this))
				m_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			m_EventSystems.Remove(this);
			base.OnDisable();
		}

		public override string ToString()
		{
			return "<b>Selected:</b>" + currentSelectedGameObject;
		}
	}
}

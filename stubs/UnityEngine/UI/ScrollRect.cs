// Stand-in for UnityEngine.UI.ScrollRect (Unity engine): a scroll view; scroll settings and normalized position kept, a drag moves the content and fires onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		public enum ScrollbarVisibility
		{
			Permanent,
			AutoHide,
			AutoHideAndExpandViewport
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private float m_Elasticity = 0.1f;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;
		[SerializeField] private float m_ScrollSensitivity = 1.0f;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		// Without a layout pass the content's extent is not known, so the normalized position is kept as state (top-left at start).
		[NonSerialized] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		[NonSerialized] private Vector2 m_Velocity;
		[NonSerialized] private bool m_Dragging;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }

		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }

		public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }

		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }

		public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }

		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { SetNormalizedPosition(value, 1); }
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_MovementType == MovementType.Clamped)
				value = Mathf.Clamp01(value);
			Vector2 position = m_NormalizedPosition;
			if (position[axis] == value)
				return;
			position[axis] = value;
			m_NormalizedPosition = position;
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}

		public virtual void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
				return;
			m_Dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_Dragging = false;
		}

		// The content follows the pointer on the enabled axes.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
				return;
			MoveContent(eventData.delta);
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive())
				return;
			Vector2 delta = data.scrollDelta;
			delta.y *= -1;
			MoveContent(delta * m_ScrollSensitivity);
		}

		private void MoveContent(Vector2 delta)
		{
			if (!m_Horizontal)
				delta.x = 0;
			if (!m_Vertical)
				delta.y = 0;
			if (delta == Vector2.zero)
				return;
			if (m_Content != null)
				m_Content.anchoredPosition += delta;
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}

		protected override void OnDisable()
		{
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}
	}
}

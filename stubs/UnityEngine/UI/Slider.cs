// Stand-in for UnityEngine.UI.Slider (Unity engine): a value between minValue and maxValue (whole numbers if asked); setting it fires onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] private RectTransform m_FillRect;
		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform fillRect
		{
			get { return m_FillRect; }
			set { m_FillRect = value; }
		}

		public RectTransform handleRect
		{
			get { return m_HandleRect; }
			set { m_HandleRect = value; }
		}

		public Direction direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		public float minValue
		{
			get { return m_MinValue; }
			set
			{
				if (m_MinValue == value)
					return;
				m_MinValue = value;
				Set(m_Value);
			}
		}

		public float maxValue
		{
			get { return m_MaxValue; }
			set
			{
				if (m_MaxValue == value)
					return;
				m_MaxValue = value;
				Set(m_Value);
			}
		}

		public bool wholeNumbers
		{
			get { return m_WholeNumbers; }
			set
			{
				if (m_WholeNumbers == value)
					return;
				m_WholeNumbers = value;
				Set(m_Value);
			}
		}

		public virtual float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		public virtual void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		public float normalizedValue
		{
			get
			{
				if (Mathf.Approximately(minValue, maxValue))
					return 0;
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		private enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		private Axis axis
		{
			get { return (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? Axis.Horizontal : Axis.Vertical; }
		}

		private bool reverseValue
		{
			get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
		}

		private bool MayDrag(PointerEventData eventData)
		{
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		// The pointer's place along the slider's rect sets the value, as in Unity.
		private void UpdateDrag(PointerEventData eventData)
		{
			RectTransform clickRect = rectTransformOfSlider;
			if (clickRect == null)
				return;
			var corners = new Vector3[4];
			clickRect.GetWorldCorners(corners);
			int a = (int)axis;
			float min = StandIn.Pointer.ToScreen(gameObject, corners[0])[a];
			float max = StandIn.Pointer.ToScreen(gameObject, corners[2])[a];
			if (max - min <= 0f)
				return;
			float val = Mathf.Clamp01((eventData.position[a] - min) / (max - min));
			normalizedValue = reverseValue ? 1f - val : val;
		}

		private RectTransform rectTransformOfSlider
		{
			get
			{
				var rt = transform as RectTransform;
				return rt != null ? rt : GetComponent<RectTransform>();
			}
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
				return;
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!MayDrag(eventData))
				return;
			UpdateDrag(eventData);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			eventData.useDragThreshold = false;
		}

		private float ClampValue(float input)
		{
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers)
				newValue = Mathf.Round(newValue);
			return newValue;
		}

		private void Set(float input)
		{
			Set(input, true);
		}

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				m_OnValueChanged.Invoke(newValue);
		}
	}
}

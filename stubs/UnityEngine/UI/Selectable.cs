// Stand-in for UnityEngine.UI.Selectable (Unity engine): base of the interactive UI controls; interactable state, selection and pointer state kept.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		protected enum SelectionState
		{
			Normal,
			Highlighted,
			Pressed,
			Selected,
			Disabled
		}

		private static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] private Transition m_Transition = Transition.ColorTint;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private SpriteState m_SpriteState;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		[NonSerialized] private bool isPointerInside;
		[NonSerialized] private bool isPointerDown;
		[NonSerialized] private bool hasSelection;

		public static Selectable[] allSelectablesArray
		{
			get { return s_Selectables.ToArray(); }
		}

		public static int allSelectableCount
		{
			get { return s_Selectables.Count; }
		}

		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		// Unset, it is the Graphic on the same object, as the editor sets it when the control is added.
		public Graphic targetGraphic
		{
			get
			{
				if (m_TargetGraphic == null)
					m_TargetGraphic = GetComponent<Graphic>();
				return m_TargetGraphic;
			}
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				// A control that stops being interactable loses the selection, as in Unity.
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		// Interactable, and no CanvasGroup above forbids it (up to one that ignores its parents).
		public virtual bool IsInteractable()
		{
			return m_Interactable && ParentGroupAllowsInteraction();
		}

		private bool ParentGroupAllowsInteraction()
		{
			Transform t = transform;
			while (t != null)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
						return false;
					if (group.enabled && group.ignoreParentGroups)
						return true;
				}
				t = t.parent;
			}
			return true;
		}

		protected bool IsHighlighted()
		{
			return IsActive() && IsInteractable() && isPointerInside && !isPointerDown && !hasSelection;
		}

		protected bool IsPressed()
		{
			return IsActive() && IsInteractable() && isPointerInside && isPointerDown;
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
					return SelectionState.Disabled;
				if (isPointerDown)
					return SelectionState.Pressed;
				if (hasSelection)
					return SelectionState.Selected;
				if (isPointerInside)
					return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public Selectable FindSelectableOnLeft()
		{
			return m_Navigation.mode == Navigation.Mode.Explicit ? m_Navigation.selectOnLeft : null;
		}

		public Selectable FindSelectableOnRight()
		{
			return m_Navigation.mode == Navigation.Mode.Explicit ? m_Navigation.selectOnRight : null;
		}

		public Selectable FindSelectableOnUp()
		{
			return m_Navigation.mode == Navigation.Mode.Explicit ? m_Navigation.selectOnUp : null;
		}

		public Selectable FindSelectableOnDown()
		{
			return m_Navigation.mode == Navigation.Mode.Explicit ? m_Navigation.selectOnDown : null;
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			Selectable next = null;
			switch (eventData.moveDir)
			{
				case MoveDirection.Right: next = FindSelectableOnRight(); break;
				case MoveDirection.Up: next = FindSelectableOnUp(); break;
				case MoveDirection.Left: next = FindSelectableOnLeft(); break;
				case MoveDirection.Down: next = FindSelectableOnDown(); break;
			}
			if (next != null && next.IsActive())
			{
				eventData.selectedObject = next.gameObject;
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			// Selection tracking
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			hasSelection = true;
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			hasSelection = false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_Selectables.Contains(this))
				s_Selectables.Add(this);
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				hasSelection = true;
			isPointerDown = false;
		}

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			base.OnDisable();
		}
	}
}

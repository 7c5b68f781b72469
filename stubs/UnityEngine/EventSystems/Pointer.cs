// Stand-in host API (not a Unity type): the host's pointer and keyboard on the UI; sends Unity's input-module event sequence through ExecuteEvents.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
	public static class Pointer
	{
		// Steps of the pointer's path from the dragged object to the target.
		private const int DragSteps = 5;

		private static PointerEventData s_Data;

		// The UI object the pointer is on while a Click or Drag runs (EventSystem.RaycastAll and IsPointerOverGameObject report it).
		public static GameObject OverUIObject { get; private set; }

		// Why the last Click/Drag/Type was refused (inactive, blocked by a CanvasGroup, input disabled ...); null when it was delivered.
		public static string LastRefusal { get; private set; }

		// PointerDown, PointerUp and PointerClick, as Unity's input module sends them for a press and release on the object.
		// True when some handler took the press or the click.
		public static bool Click(GameObject target)
		{
			LastRefusal = null;
			if (!Reachable(target, "click"))
				return false;
			PointerEventData data = NewData();
			Vector2 position = ScreenPositionOf(target);
			data.position = position;
			data.delta = Vector2.zero;
			data.pointerCurrentRaycast = RaycastFor(target, position);
			OverUIObject = IsUIObject(target) ? target : null;
			try
			{
				HandlePointerExitAndEnter(data, target);
				Press(data, target);
				bool handled = data.pointerPress != null;
				handled |= Release(data, target);
				HandlePointerExitAndEnter(data, null);
				return handled;
			}
			finally
			{
				OverUIObject = null;
			}
		}

		// InitializePotentialDrag, BeginDrag, Drag (the pointer moving to the target), Drop on the target (up its hierarchy), EndDrag.
		// True when something took the drag.
		public static bool Drag(GameObject from, GameObject to)
		{
			LastRefusal = null;
			if (!Reachable(from, "drag"))
				return false;
			GameObject dropTarget = to;
			if (to != null && !CanReceive(to))
				dropTarget = null;
			PointerEventData data = NewData();
			Vector2 start = ScreenPositionOf(from);
			Vector2 end = to != null ? ScreenPositionOf(to) : start;
			data.position = start;
			data.delta = Vector2.zero;
			data.pointerCurrentRaycast = RaycastFor(from, start);
			OverUIObject = IsUIObject(from) ? from : null;
			try
			{
				HandlePointerExitAndEnter(data, from);
				Press(data, from);
				bool handled = data.pointerPress != null || data.pointerDrag != null;

				for (int step = 1; step <= DragSteps; step++)
				{
					Vector2 position = Vector2.Lerp(start, end, (float)step / DragSteps);
					bool last = step == DragSteps;
					GameObject over = last ? dropTarget : from;
					data.delta = position - data.position;
					data.position = position;
					data.pointerCurrentRaycast = over != null ? RaycastFor(over, position) : new RaycastResult();
					OverUIObject = over != null && IsUIObject(over) ? over : null;
					if (last)
						HandlePointerExitAndEnter(data, dropTarget);
					ProcessDrag(data);
				}

				handled |= Release(data, dropTarget);
				HandlePointerExitAndEnter(data, null);
				return handled;
			}
			finally
			{
				OverUIObject = null;
			}
		}

		// A click on the field (focus), the text typed one character at a time (validation and character limit apply,
		// onValueChanged fires), then the focus leaves it (onEndEdit fires). The object or a child holds the InputField.
		public static bool Type(GameObject target, string text)
		{
			LastRefusal = null;
			if (!Reachable(target, "type into"))
				return false;
			InputField field = target.GetComponentInChildren<InputField>();
			if (field == null)
			{
				LastRefusal = target.name + " has no InputField";
				return false;
			}
			Click(field.gameObject);
			EventSystem es = EventSystem.current;
			if (!field.isFocused)
				field.ActivateInputField();
			if (!field.isFocused)
			{
				LastRefusal = field.name + " does not take input (not interactable, or no text component)";
				return false;
			}
			foreach (char c in text ?? "")
				field.Append(c);
			if (es != null && es.currentSelectedGameObject == field.gameObject)
				es.SetSelectedGameObject(null);
			else
				field.DeactivateInputField();
			return true;
		}

		// Active, not behind a CanvasGroup that blocks raycasts or interaction, and UI input not switched off.
		public static bool CanReceive(GameObject go)
		{
			return go != null && go.activeInHierarchy && BlockingGroup(go) == null && !EventSystem.InputSwitchedOff;
		}

		private static bool Reachable(GameObject go, string what)
		{
			if (go == null)
			{
				LastRefusal = "nothing to " + what;
				return false;
			}
			if (!go.activeInHierarchy)
			{
				LastRefusal = go.name + " is not active";
				return false;
			}
			CanvasGroup group = BlockingGroup(go);
			if (group != null)
			{
				LastRefusal = go.name + " is blocked by the CanvasGroup on " + group.gameObject.name;
				return false;
			}
			if (EventSystem.InputSwitchedOff)
			{
				LastRefusal = "UI input is off (the EventSystem is disabled)";
				return false;
			}
			return true;
		}

		// The nearest enabled CanvasGroup at or above the object that stops the pointer (up to one that ignores its parents).
		private static CanvasGroup BlockingGroup(GameObject go)
		{
			Transform t = go.transform;
			while (t != null)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
						continue;
					if (!group.blocksRaycasts || !group.interactable)
						return group;
					if (group.ignoreParentGroups)
						return null;
				}
				t = t.parent;
			}
			return null;
		}

		private static PointerEventData NewData()
		{
			EventSystem es = EventSystem.current;
			if (s_Data == null || s_Data.currentEventSystem != es)
				s_Data = new PointerEventData(es);
			s_Data.Reset();
			s_Data.pointerId = -1;
			s_Data.button = PointerEventData.InputButton.Left;
			s_Data.pointerEnter = null;
			s_Data.hovered.Clear();
			return s_Data;
		}

		private static bool IsUIObject(GameObject go)
		{
			return go.transform is RectTransform;
		}

		// Overlay canvases draw in screen pixels, so a UI object's position is its screen point; otherwise a camera projects it.
		private static Vector2 ScreenPositionOf(GameObject go)
		{
			return ToScreen(go, go.transform.position);
		}

		// A world point of the object (or of its canvas) on the screen.
		internal static Vector2 ToScreen(GameObject go, Vector3 p)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>();
			Camera cam = null;
			if (canvas != null)
			{
				Canvas root = canvas.rootCanvas;
				if (root.renderMode != RenderMode.ScreenSpaceOverlay)
					cam = root.worldCamera;
			}
			else
			{
				cam = Camera.main;
			}
			if (cam != null)
			{
				Vector3 s = cam.WorldToScreenPoint(p);
				return new Vector2(s.x, s.y);
			}
			return new Vector2(p.x, p.y);
		}

		private static RaycastResult RaycastFor(GameObject go, Vector2 screenPosition)
		{
			return new RaycastResult
			{
				gameObject = go,
				module = go.GetComponentInParent<BaseRaycaster>(),
				distance = 0f,
				worldPosition = go.transform.position,
				worldNormal = Vector3.back,
				screenPosition = screenPosition
			};
		}

		// As PointerInputModule: exit the objects left (up to the common ancestor), enter the new ones.
		private static void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnter)
		{
			if (newEnter == null || data.pointerEnter == null)
			{
				foreach (GameObject hovered in data.hovered.ToArray())
					ExecuteEvents.Execute(hovered, data, ExecuteEvents.pointerExitHandler);
				data.hovered.Clear();
				if (newEnter == null)
				{
					data.pointerEnter = null;
					return;
				}
			}
			if (data.pointerEnter == newEnter)
				return;

			GameObject commonRoot = FindCommonRoot(data.pointerEnter, newEnter);
			if (data.pointerEnter != null)
			{
				Transform t = data.pointerEnter.transform;
				while (t != null)
				{
					if (commonRoot != null && commonRoot.transform == t)
						break;
					ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
					data.hovered.Remove(t.gameObject);
					t = t.parent;
				}
			}

			data.pointerEnter = newEnter;
			Transform e = newEnter.transform;
			while (e != null && e.gameObject != commonRoot)
			{
				ExecuteEvents.Execute(e.gameObject, data, ExecuteEvents.pointerEnterHandler);
				data.hovered.Add(e.gameObject);
				e = e.parent;
			}
		}

		private static GameObject FindCommonRoot(GameObject g1, GameObject g2)
		{
			if (g1 == null || g2 == null)
				return null;
			Transform t1 = g1.transform;
			while (t1 != null)
			{
				Transform t2 = g2.transform;
				while (t2 != null)
				{
					if (t1 == t2)
						return t1.gameObject;
					t2 = t2.parent;
				}
				t1 = t1.parent;
			}
			return null;
		}

		// As StandaloneInputModule on a press.
		private static void Press(PointerEventData data, GameObject currentOverGo)
		{
			data.eligibleForClick = true;
			data.delta = Vector2.zero;
			data.dragging = false;
			data.useDragThreshold = true;
			data.pressPosition = data.position;
			data.pointerPressRaycast = data.pointerCurrentRaycast;

			EventSystem es = EventSystem.current;
			if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo) != es.currentSelectedGameObject)
				es.SetSelectedGameObject(null, data);

			GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, data, ExecuteEvents.pointerDownHandler);
			if (newPressed == null)
				newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

			float time = Time.unscaledTime;
			if (newPressed == data.lastPress && time - data.clickTime < 0.3f)
				data.clickCount++;
			else
				data.clickCount = 1;
			data.clickTime = time;

			data.pointerPress = newPressed;
			data.rawPointerPress = currentOverGo;

			data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
			if (data.pointerDrag != null)
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
		}

		// As PointerInputModule.ProcessDrag (the host's drag always passes the drag threshold).
		private static void ProcessDrag(PointerEventData data)
		{
			if (data.pointerDrag == null)
				return;
			if (!data.dragging)
			{
				ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
				data.dragging = true;
			}
			if (data.pointerPress != data.pointerDrag)
			{
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
				data.eligibleForClick = false;
				data.pointerPress = null;
				data.rawPointerPress = null;
			}
			ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
		}

		// As StandaloneInputModule on a release over currentOverGo. True when a click, drop or end of drag was delivered.
		private static bool Release(PointerEventData data, GameObject currentOverGo)
		{
			bool handled = false;
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);

			GameObject pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
			if (data.pointerPress != null && data.pointerPress == pointerUpHandler && data.eligibleForClick)
			{
				handled |= ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
			}
			else if (data.pointerDrag != null && data.dragging && currentOverGo != null)
			{
				handled |= ExecuteEvents.ExecuteHierarchy(currentOverGo, data, ExecuteEvents.dropHandler) != null;
			}

			data.eligibleForClick = false;
			data.pointerPress = null;
			data.rawPointerPress = null;

			if (data.pointerDrag != null && data.dragging)
				handled |= ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);

			data.dragging = false;
			data.pointerDrag = null;
			return handled;
		}
	}
}

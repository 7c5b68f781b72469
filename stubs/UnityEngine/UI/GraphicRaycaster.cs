// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity engine): the Canvas raycaster; with nothing drawn it finds only the host pointer's UI object.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3
		}

		[SerializeField] private bool m_IgnoreReversedGraphics = true;
		[SerializeField] private BlockingObjects m_BlockingObjects = BlockingObjects.None;

		public bool ignoreReversedGraphics
		{
			get { return m_IgnoreReversedGraphics; }
			set { m_IgnoreReversedGraphics = value; }
		}

		public BlockingObjects blockingObjects
		{
			get { return m_BlockingObjects; }
			set { m_BlockingObjects = value; }
		}

		public override int sortOrderPriority
		{
			get
			{
				Canvas c = GetComponent<Canvas>();
				return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
			}
		}

		public override Camera eventCamera
		{
			get
			{
				Canvas c = GetComponent<Canvas>();
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay
					|| (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
					return null;
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		// Appends the host pointer's object when it is a UI object under this raycaster's canvas.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			GameObject over = StandIn.Pointer.OverUIObject;
			if (over == null)
				return;
			Transform t = over.transform;
			while (t != null && t != transform)
				t = t.parent;
			if (t == null)
				return;
			resultAppendList.Add(new RaycastResult
			{
				gameObject = over,
				module = this,
				worldPosition = over.transform.position,
				worldNormal = Vector3.back,
				screenPosition = eventData != null ? eventData.position : Vector2.zero,
				index = resultAppendList.Count
			});
		}
	}
}

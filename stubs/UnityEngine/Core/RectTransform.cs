// Stand-in for UnityEngine.RectTransform (Unity engine): UI rectangle from the parent's rect, anchors, pivot and sizeDelta.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }


		// Size of a root RectTransform (a screen-space canvas): the screen.
		internal const float ScreenWidth = 1920f;
		internal const float ScreenHeight = 1080f;

		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchoredPosition = Vector2.zero;
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		internal float m_LocalZ;

		internal RectTransform() { }

		Rect ParentRect()
		{
			RectTransform p = m_Parent as RectTransform;
			if (p != null) return p.rect;
			return new Rect(0f, 0f, 0f, 0f);
		}

		bool IsRoot { get { return !(m_Parent is RectTransform); } }

		Vector2 AnchorReference(Rect pr)
		{
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
		}

		internal override Vector3 GetLocalPositionRaw()
		{
			if (IsRoot) return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalZ);
			Vector2 r = AnchorReference(ParentRect());
			return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_LocalZ);
		}

		internal override void SetLocalPositionRaw(Vector3 v)
		{
			m_LocalZ = v.z;
			if (IsRoot)
			{
				m_AnchoredPosition = new Vector2(v.x, v.y);
				return;
			}
			Vector2 r = AnchorReference(ParentRect());
			m_AnchoredPosition = new Vector2(v.x - r.x, v.y - r.y);
		}

		public Rect rect
		{
			get
			{
				Vector2 size;
				if (m_Parent == null)
					size = new Vector2(ScreenWidth, ScreenHeight);
				else
				{
					Rect pr = ParentRect();
					size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
						pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
				}
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalZ); }
			set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalZ = value.z; }
		}

		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
			fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
			fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
			fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 parentSize = m_Parent == null ? Vector2.zero : ParentRect().size;
			Vector2 sd = m_SizeDelta;
			sd[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 a = m_AnchorMin; a[axis] = anchor; m_AnchorMin = a;
			a = m_AnchorMax; a[axis] = anchor; m_AnchorMax = a;
			Vector2 sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
			Vector2 ap = m_AnchoredPosition;
			ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
			m_AnchoredPosition = ap;
		}

	}
}

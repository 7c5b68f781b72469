// Stand-in for UnityEngine.Transform (Unity engine): hierarchy and local/world pose.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		// ---- hierarchy ----
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent && (object)p == (object)m_Parent) return;
			if ((object)p != null && p.m_Destroyed) p = null;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this)
				{
					Debug.LogError("Setting the parent of a transform which resides in a Prefab or is a descendant of itself is not allowed.");
					return;
				}
			Vector3 pos = default(Vector3);
			Quaternion rot = default(Quaternion);
			Vector3 scale = default(Vector3);
			if (worldPositionStays)
			{
				pos = position;
				rot = rotation;
				scale = lossyScale;
			}
			SetParentRaw(p);
			if (worldPositionStays)
			{
				rotation = rot;
				position = pos;
				if (m_Parent == null) m_LocalScale = scale;
				else
				{
					Vector3 ps = m_Parent.lossyScale;
					m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
			}
			Lifecycle.SyncTree(m_GameObject);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		// Moves this transform under p (at the end) without changing local values or calling lifecycle.
		internal void SetParentRaw(Transform p)
		{
			GameObject go = m_GameObject;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else Engine.RemoveRoot(go);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else if (!go.m_IsAsset) Engine.AddRoot(go);
		}

		public void DetachChildren()
		{
			foreach (Transform c in m_Children.ToArray())
				c.SetParent(null, true);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == parent) return true;
			return false;
		}

		public int GetSiblingIndex()
		{
			if (m_Parent != null) return m_Parent.m_Children.IndexOf(this);
			return Math.Max(0, Engine.s_Roots.IndexOf(m_GameObject));
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> list = m_Parent != null ? m_Parent.m_Children : null;
			if (list == null)
			{
				List<GameObject> roots = Engine.s_Roots;
				if (!roots.Remove(m_GameObject)) return;
				roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), m_GameObject);
				return;
			}
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string n) { return FindPath(n, false); }

		internal Transform FindPath(string path, bool activeOnly)
		{
			if (path == null) return null;
			if (path.Length == 0) return this;
			string[] parts = path.Split('/');
			return FindParts(parts, 0, activeOnly);
		}

		Transform FindParts(string[] parts, int i, bool activeOnly)
		{
			if (i == parts.Length) return this;
			string part = parts[i];
			if (part.Length == 0) return FindParts(parts, i + 1, activeOnly);
			if (part == "..") return m_Parent != null ? m_Parent.FindParts(parts, i + 1, activeOnly) : null;
			foreach (Transform c in m_Children)
			{
				if (c.m_Destroyed || c.m_GameObject.name != part) continue;
				if (activeOnly && !c.m_GameObject.m_ActiveSelf) continue;
				Transform r = c.FindParts(parts, i + 1, activeOnly);
				if (r != null) return r;
			}
			return null;
		}

		internal IEnumerable<Transform> EnumerateSelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in m_Children.ToArray())
				foreach (Transform d in c.EnumerateSelfAndDescendants())
					yield return d;
		}

		public IEnumerator GetEnumerator() { return new Enumerator(this); }

		sealed class Enumerator : IEnumerator
		{
			readonly Transform m_Outer;
			int m_Index = -1;

			public Enumerator(Transform outer) { m_Outer = outer; }
			public object Current { get { return m_Outer.GetChild(m_Index); } }
			public bool MoveNext() { return ++m_Index < m_Outer.childCount; }
			public void Reset() { m_Index = -1; }
		}

		// Replaces this plain Transform by a RectTransform keeping hierarchy and pose (Unity does this on AddComponent<RectTransform>).
		internal void ReplaceWithRectTransform()
		{
			RectTransform rt = new RectTransform();
			GameObject go = m_GameObject;
			rt.m_GameObject = go;
			rt.m_Parent = m_Parent;
			rt.m_Children = m_Children;
			rt.m_LocalRotation = m_LocalRotation;
			rt.m_LocalScale = m_LocalScale;
			rt.SetLocalPositionRaw(m_LocalPosition);
			rt.m_Awoken = m_Awoken;
			rt.m_EnableCalled = m_EnableCalled;
			if (m_Parent != null)
			{
				int i = m_Parent.m_Children.IndexOf(this);
				m_Parent.m_Children[i] = rt;
			}
			foreach (Transform c in m_Children) c.m_Parent = rt;
			int ci = go.m_Components.IndexOf(this);
			go.m_Components[ci] = rt;
			go.m_Transform = rt;
			m_Children = new List<Transform>();
			m_Parent = null;
			m_Destroyed = true;
		}

		// ---- local pose ----
		internal virtual Vector3 GetLocalPositionRaw() { return m_LocalPosition; }
		internal virtual void SetLocalPositionRaw(Vector3 v) { m_LocalPosition = v; }

		public Vector3 localPosition
		{
			get { return GetLocalPositionRaw(); }
			set { SetLocalPositionRaw(value); }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		// ---- world pose ----
		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 r = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? r : m_Parent.TransformPoint(r);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			q = Quaternion.Inverse(m_LocalRotation) * (q - localPosition);
			return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null) position += relativeTo.TransformDirection(translation);
			else position += translation;
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.rotation = rotation;
			this.position = position;
		}

	}
}

// Stand-in for Unity's Instantiate: deep copy of a GameObject tree (or an asset) with references inside the copy remapped.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		public static Object Instantiate(Object original, Transform parent, bool hasParent, bool worldStays, Vector3 pos, Quaternion rot, bool hasPose = false)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if ((object)parent != null && parent.m_Destroyed) parent = null;
			GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
			if (srcGo == null)
			{
				Object copy = (Object)SerializedFields.NewInstance(original.GetType());
				SerializedFields.CopyFields(original, copy, o => o, 0);
				copy.m_Name = original.name + "(Clone)";
				if (copy is ScriptableObject so) ScriptableObject.Wake(so);
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(srcGo, map);
			Func<Object, Object> remap = o => map.TryGetValue(o, out Object c) ? c : o;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					SerializedFields.CopyFields(pair.Key, pair.Value, remap, 0);
			clone.m_Name = srcGo.name + "(Clone)";

			Transform ct = clone.m_Transform;
			Transform st = srcGo.m_Transform;
			if (hasPose)
			{
				if (hasParent && parent != null) ct.SetParentRaw(parent);
				ct.rotation = rot;
				ct.position = pos;
			}
			else if (hasParent && parent != null)
			{
				if (worldStays)
				{
					Vector3 p = st.position;
					Quaternion r = st.rotation;
					Vector3 s = st.lossyScale;
					ct.SetParentRaw(parent);
					ct.rotation = r;
					ct.position = p;
					Vector3 ps = parent.lossyScale;
					ct.m_LocalScale = new Vector3(ps.x == 0f ? s.x : s.x / ps.x, ps.y == 0f ? s.y : s.y / ps.y, ps.z == 0f ? s.z : s.z / ps.z);
				}
				else
					ct.SetParentRaw(parent);
			}
			else if (st.m_Parent != null)
			{
				ct.rotation = st.rotation;
				ct.position = st.position;
			}
			Lifecycle.SyncTree(clone);
			if (original is GameObject) return clone;
			return map.TryGetValue(original, out Object result) ? result : null;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.m_Name, false, src.m_Transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Tag = src.m_Tag;
			go.m_Layer = src.m_Layer;
			map[src] = go;
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				if (c is Transform)
				{
					map[c] = go.m_Transform;
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachComponent(cc);
				Engine.OnComponentAdded(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				GameObject cg = CloneTree(child.m_GameObject, map);
				cg.m_Transform.SetParentRaw(go.m_Transform);
			}
			return go;
		}
	}
}

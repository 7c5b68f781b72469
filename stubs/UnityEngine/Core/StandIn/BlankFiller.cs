// Stand-in for Unity's scene deserialization of references: unset serialized references get blank objects, or a copy of the type's prefab (<Type>.prefab.json in a Resources folder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class BlankFiller
	{
		static readonly Dictionary<Type, Component> s_Shared = new Dictionary<Type, Component>();

		static Dictionary<string, string> s_TypePrefabs;
		static readonly HashSet<Type> s_Loading = new HashSet<Type>();
		// The scene's components that exist before filling (a scene reference to their type points at them), and whether a type prefab is built for the scene.
		static readonly Dictionary<Type, Component> s_SceneOwn = new Dictionary<Type, Component>();
		static bool s_ForScene;

		public static void ResetScene() { s_Shared.Clear(); s_SceneOwn.Clear(); }

		// <Type>.prefab.json anywhere in the Resources folders, by type name: the file.
		static string TypePrefabFile(Type t)
		{
			if (s_TypePrefabs == null)
			{
				s_TypePrefabs = new Dictionary<string, string>();
				foreach (string root in Host.ResourceRoots)
					foreach (string f in Directory.EnumerateFiles(root, "*.prefab.json", SearchOption.AllDirectories))
						s_TypePrefabs[Path.GetFileName(f).Replace(".prefab.json", "")] = f;
			}
			return s_TypePrefabs.TryGetValue(t.Name, out string file) ? file : null;
		}

		internal static GameObject TypePrefabAsset(Type t)
		{
			string file = TypePrefabFile(t);
			return file == null ? null : PrefabLoader.LoadAsset(file, t.Name);
		}

		// A copy of the type's prefab under root (built as part of root when root is an asset): its component of type t.
		static Component FromTypePrefab(Type t, string name, GameObject root)
		{
			string file = TypePrefabFile(t);
			if (file == null || !s_Loading.Add(t)) return null;
			bool forScene = s_ForScene;
			s_ForScene = forScene || !root.m_IsAsset;
			try
			{
				GameObject asset = PrefabLoader.LoadAsset(file, t.Name);
				if (asset == null || asset.GetComponent(t) == null) return null;
				GameObject go = asset;
				if (root.m_IsAsset)
					go.m_Transform.SetParentRaw(root.m_Transform);
				else
					go = (GameObject)Object.Instantiate(asset, root.m_Transform, false);
				go.m_Name = name;
				return go.GetComponent(t);
			}
			finally { s_Loading.Remove(t); s_ForScene = forScene; }
		}

		public static void Fill(GameObject root)
		{
			if (root == null) return;
			Dictionary<Type, Component> shared = root.m_IsAsset ? (s_ForScene ? new Dictionary<Type, Component>(s_SceneOwn) : new Dictionary<Type, Component>()) : s_Shared;
			if (!root.m_IsAsset)
				foreach (Component c in root.GetComponentsInChildren<Component>(true))
					if (SerializedFields.IsProjectType(c.GetType()) && s_SceneOwn.TryAdd(c.GetType(), c)) shared.TryAdd(c.GetType(), c);
			FillTree(root, shared);
		}

		static void FillTree(GameObject root, Dictionary<Type, Component> shared)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
				if (!c.m_Destroyed && !SerializedFields.IsEngineType(c.GetType()))
					FillObject(c, root, shared, 0);
		}

		internal static bool IsPlainSerializable(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && t != typeof(decimal) && !typeof(Object).IsAssignableFrom(t)
				&& !t.IsArray && !SerializedFields.IsList(t) && !SerializedFields.IsEngineType(t) && SerializedFields.IsSerializableType(t);
		}

		static void FillObject(object target, GameObject root, Dictionary<Type, Component> shared, int depth)
		{
			if (depth > 10) return;
			foreach (FieldInfo f in SerializedFields.Get(target.GetType()))
			{
				Type ft = f.FieldType;
				object v = f.GetValue(target);
				if (typeof(Object).IsAssignableFrom(ft))
				{
					if ((object)v != null) continue;
					Object blank = MakeBlank(ft, f.Name, root, shared);
					if ((object)blank != null) f.SetValue(target, blank);
				}
				else if (ft == typeof(string))
				{
					if (v == null) f.SetValue(target, "");
				}
				else if (ft.IsArray || SerializedFields.IsList(ft))
				{
					Type et = SerializedFields.ElementType(ft);
					if (v == null)
						f.SetValue(target, ft.IsArray ? (object)Array.CreateInstance(et, 0) : Activator.CreateInstance(ft));
					else if (IsPlainSerializable(et) && !et.IsValueType)
						foreach (object e in (IEnumerable)v)
							if (e != null) FillObject(e, root, shared, depth + 1);
				}
				else if (IsPlainSerializable(ft))
				{
					if (ft.IsValueType)
					{
						object boxed = v;
						FillObject(boxed, root, shared, depth + 1);
						f.SetValue(target, boxed);
					}
					else
					{
						if (v == null)
						{
							v = SerializedFields.NewInstance(ft);
							f.SetValue(target, v);
						}
						FillObject(v, root, shared, depth + 1);
					}
				}
			}
		}

		static Object MakeBlank(Type ft, string name, GameObject root, Dictionary<Type, Component> shared)
		{
			ft = NamedSubclass(ft, name) ?? ft;
			if (ft.IsAbstract || ft.IsInterface || ft == typeof(Object) || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || ft.IsGenericTypeDefinition)
				return null;
			if (ft == typeof(GameObject))
			{
				GameObject g = NewBlankObject(name, root, false);
				g.SetActive(true);
				return g;
			}
			if (typeof(Component).IsAssignableFrom(ft))
			{
				bool project = SerializedFields.IsProjectType(ft);
				if (project && shared.TryGetValue(ft, out Component existing) && existing != null)
					return existing;
				Component fromPrefab = project ? FromTypePrefab(ft, name, root) : null;
				if (fromPrefab != null)
				{
					shared[ft] = fromPrefab;
					return fromPrefab;
				}
				bool rect = ft == typeof(RectTransform) || root.m_Transform is RectTransform;
				GameObject go = NewBlankObject(name, root, rect);
				Component c;
				if (ft == typeof(Transform) || ft == typeof(RectTransform)) c = go.m_Transform;
				else c = Lifecycle.AddComponent(go, ft, false);
				if (c == null) return null;
				if (project) shared[ft] = c;
				FillTree(go, shared);
				go.SetActive(true);
				return c;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(ft))
			{
				ScriptableObject so = ScriptableObject.CreateUnawoken(ft);
				so.m_Name = name;
				FillObject(so, root, shared, 1);
				ScriptableObject.Wake(so);
				return so;
			}
			Object o = (Object)SerializedFields.NewInstance(ft);
			o.m_Name = name;
			return o;
		}

		// A project class field gets the one project subclass whose name starts with the field's name (as a scene file would hold it).
		static Type NamedSubclass(Type ft, string name)
		{
			if (!SerializedFields.IsProjectType(ft)) return null;
			string n = name.StartsWith("m_") ? name.Substring(2) : name.TrimStart('_');
			if (n.Length == 0) return null;
			n = char.ToUpperInvariant(n[0]) + n.Substring(1);
			Type[] found = ft.Assembly.GetTypes().Where(t => t.IsSubclassOf(ft) && !t.IsAbstract && t.Name.StartsWith(n)).Take(2).ToArray();
			return found.Length == 1 ? found[0] : null;
		}

		static GameObject NewBlankObject(string name, GameObject root, bool rect)
		{
			GameObject go = new GameObject(name, root.m_IsAsset, rect);
			go.m_ActiveSelf = false;
			go.m_Transform.SetParentRaw(root.m_Transform);
			return go;
		}
	}
}

// Stand-in for Unity's asset deserialization: prefab GameObjects from <name>.prefab.json and ScriptableObjects from <name>.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace UnityEngine.StandIn
{
	internal static class PrefabLoader
	{
		sealed class Pending
		{
			public Component Target;
			public JObject Fields;
		}

		static GameObject s_Owner;

		public static GameObject LoadAsset(string file, string name)
		{
			JObject json;
			try { json = JObject.Parse(File.ReadAllText(file)); }
			catch (Exception e)
			{
				Debug.LogError("Resources: bad prefab file " + file + ": " + e.Message);
				return null;
			}
			List<Pending> pending = new List<Pending>();
			GameObject root = Build(json, name, null, pending, file);
			foreach (Pending p in pending)
			{
				s_Owner = p.Target.m_GameObject;
				SetMembers(p.Target, p.Fields, root, file);
			}
			BlankFiller.Fill(root);
			return root;
		}

		static bool HasRect(JObject json)
		{
			if (json["rect"] != null && json["rect"].Type == JTokenType.Boolean) return (bool)json["rect"];
			if (json["components"] is JArray comps)
				foreach (JToken c in comps)
				{
					string t = c.Type == JTokenType.String ? (string)c : (string)c["type"];
					if (t == "RectTransform" || t == "UnityEngine.RectTransform") return true;
				}
			return false;
		}

		static GameObject Build(JObject json, string name, GameObject parent, List<Pending> pending, string file)
		{
			string n = (string)json["name"] ?? name;
			bool rect = HasRect(json) || (parent != null && parent.m_Transform is RectTransform);
			GameObject go = new GameObject(n, true, rect);
			if (parent != null) go.m_Transform.SetParentRaw(parent.m_Transform);
			if (json["active"] != null) go.m_ActiveSelf = (bool)json["active"];
			if (json["tag"] != null) go.tag = (string)json["tag"];
			if (json["layer"] != null) go.layer = json["layer"].Type == JTokenType.String ? LayerMask.NameToLayer((string)json["layer"]) : (int)json["layer"];
			if (json["components"] is JArray comps)
			{
				foreach (JToken c in comps)
				{
					string typeName = c.Type == JTokenType.String ? (string)c : (string)c["type"];
					Type t = TypeResolver.Find(typeName);
					if (t == null || !typeof(Component).IsAssignableFrom(t))
					{
						Debug.LogError("Resources: unknown component type '" + typeName + "' in " + file);
						continue;
					}
					Component comp = Lifecycle.AddComponent(go, t, false);
					if (comp == null) continue;
					if (c is JObject co && co["enabled"] != null && comp is Behaviour b) b.m_Enabled = (bool)co["enabled"];
					if (c is JObject co2 && co2["fields"] is JObject fields)
						pending.Add(new Pending { Target = comp, Fields = fields });
				}
			}
			if (json["children"] is JArray children)
				foreach (JToken ch in children)
					if (ch is JObject cj)
						Build(cj, "GameObject", go, pending, file);
			return go;
		}

		public static ScriptableObject LoadScriptableObject(string file, Type type, string name)
		{
			JObject json;
			try { json = JObject.Parse(File.ReadAllText(file)); }
			catch (Exception e)
			{
				Debug.LogError("Resources: bad asset file " + file + ": " + e.Message);
				return null;
			}
			return SubAsset(json, type, name, file);
		}

		// An asset, or a sub-asset written in place of a reference (as a timeline holds its tracks): "type" names its
		// class when the field's type is a base class.
		static ScriptableObject SubAsset(JObject json, Type type, string name, string file)
		{
			ScriptableObject so = ScriptableObject.CreateUnawoken(json["type"] != null ? TypeResolver.Find((string)json["type"]) : type);
			so.m_Name = name;
			json.Remove("type");
			SetMembers(so, json, null, file);
			ScriptableObject.Wake(so);
			return so;
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
				foreach (FieldInfo g in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					foreach (FormerlySerializedAsAttribute a in g.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
						if (a.oldName == name) return g;
			}
			return null;
		}

		static PropertyInfo FindProperty(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		// Sets fields (or, failing that, settable properties) of target from a JSON object.
		internal static void SetMembers(object target, JObject values, GameObject root, string file)
		{
			Type type = target.GetType();
			foreach (JProperty prop in values.Properties())
			{
				FieldInfo f = FindField(type, prop.Name);
				try
				{
					if (f != null)
					{
						f.SetValue(target, Convert(prop.Value, f.FieldType, f.GetValue(target), root, file));
						continue;
					}
					PropertyInfo p = FindProperty(type, prop.Name);
					if (p != null)
					{
						object current = p.CanRead ? p.GetValue(target) : null;
						p.SetValue(target, Convert(prop.Value, p.PropertyType, current, root, file));
						continue;
					}
					Debug.LogWarning("Resources: " + type.Name + " has no field '" + prop.Name + "' (" + file + ")");
				}
				catch (Exception e)
				{
					Debug.LogWarning("Resources: cannot set " + type.Name + "." + prop.Name + " (" + file + "): " + e.Message);
				}
			}
		}

		static object Convert(JToken tok, Type t, object current, GameObject root, string file)
		{
			if (tok == null || tok.Type == JTokenType.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (tok is JObject sub && typeof(ScriptableObject).IsAssignableFrom(t)) return SubAsset(sub, t, t.Name, file);
				if (tok.Type != JTokenType.String) return null;
				return ResolveReference((string)tok, t, root, file);
			}
			if (t.IsArray || SerializedFields.IsList(t))
			{
				Type et = SerializedFields.ElementType(t);
				List<object> items = new List<object>();
				if (tok is JArray arr)
					foreach (JToken e in arr) items.Add(Convert(e, et, null, root, file));
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object o in items) list.Add(o);
				return list;
			}
			if (typeof(UnityEventBase).IsAssignableFrom(t) && tok is JObject ev && ev["calls"] is JArray calls)
			{
				UnityEventBase e = (UnityEventBase)(current ?? Activator.CreateInstance(t));
				foreach (JToken c in calls)
					AddCall(e, (JObject)c, root, file);
				return e;
			}
			if (tok is JObject obj && !t.IsPrimitive && t != typeof(string) && !typeof(IDictionary).IsAssignableFrom(t) && t != typeof(object))
			{
				object inst = current ?? (t.IsValueType ? Activator.CreateInstance(t) : SerializedFields.NewInstance(t));
				SetMembers(inst, obj, root, file);
				return inst;
			}
			return tok.ToObject(t);
		}

		// {"target": "#path" or "" (the event's own object), "component": "Type", "method": "Name", "argument": value or "#path"}
		static void AddCall(UnityEventBase e, JObject c, GameObject root, string file)
		{
			string path = (string)c["target"];
			GameObject go = string.IsNullOrEmpty(path) ? s_Owner : ResolveReference(path, typeof(GameObject), root, file) as GameObject;
			Type type = TypeResolver.Find((string)c["component"]);
			Object target = go == null ? null : type == null ? (Object)go : go.GetComponent(type);
			if (target == null)
			{
				Debug.LogWarning("Resources: no call target '" + path + "' " + c["component"] + " in " + file);
				return;
			}
			UnityEventBase.PersistentCall call = new UnityEventBase.PersistentCall { m_Target = target, m_Method = (string)c["method"] };
			JToken arg = c["argument"];
			if (arg != null && arg.Type != JTokenType.Null)
			{
				MethodInfo m = UnityEventBase.FindMethod(target.GetType(), call.m_Method, 1);
				Type pt = m != null && m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : typeof(object);
				if (typeof(Object).IsAssignableFrom(pt)) call.m_ObjectArgument = (Object)Convert(arg, pt, null, root, file);
				else call.m_Argument = arg.ToString(Formatting.None);
			}
			e.AddPersistentCall(call);
		}

		static Object ResolveReference(string s, Type t, GameObject root, string file)
		{
			if (s.StartsWith("#"))
			{
				if (root == null) return null;
				string path = s.Substring(1).Trim('/');
				Transform tr = path.Length == 0 || path == "." ? root.m_Transform : root.m_Transform.FindPath(path, false);
				if (tr == null)
				{
					Debug.LogWarning("Resources: no child '" + path + "' in " + file);
					return null;
				}
				if (t == typeof(GameObject) || t == typeof(Object)) return tr.m_GameObject;
				if (typeof(Component).IsAssignableFrom(t)) return tr.m_GameObject.GetComponent(t);
				return null;
			}
			return Resources.Load(s, t);
		}
	}
}

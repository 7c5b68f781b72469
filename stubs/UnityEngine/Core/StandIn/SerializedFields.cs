// Stand-in for Unity's serializer rules: which fields are serialized, and deep copies of their values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	internal static class SerializedFields
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		internal static bool IsProjectType(Type t) { return t.Assembly.GetName().Name == "Assembly-CSharp"; }

		static bool IsFrameworkType(Type t)
		{
			string n = t.Assembly.GetName().Name;
			return n == "mscorlib" || n == "netstandard" || n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("Newtonsoft");
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (IsList(t)) return t.GetGenericArguments()[0];
			return null;
		}

		// Unity's rule for a declared field type.
		internal static bool IsSerializableType(Type t, int depth = 0)
		{
			if (depth > 2) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && IsSerializableType(t.GetElementType(), depth + 1);
			if (IsList(t)) { Type e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && IsSerializableType(e, depth + 1); }
			if (t.IsInterface || t.IsAbstract || t.IsPointer || t.IsGenericTypeDefinition || t == typeof(object)) return false;
			if (IsFrameworkType(t)) return false;
			if (t.IsGenericType && !IsEngineType(t)) return t.IsSerializable;
			if (IsEngineType(t)) return t.IsValueType || t.IsSerializable;
			return t.IsSerializable;
		}

		// Serialized instance fields of a type (declared in it or its bases below UnityEngine.Object).
		internal static FieldInfo[] Get(Type type)
		{
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(type, out FieldInfo[] cached)) return cached;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				{
					bool engine = IsEngineType(t);
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsLiteral || f.IsNotSerialized) continue;
						if (f.IsInitOnly && !engine) continue;
						if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (!IsSerializableType(f.FieldType)) continue;
						list.Add(f);
					}
				}
				FieldInfo[] arr = list.ToArray();
				s_Cache[type] = arr;
				return arr;
			}
		}

		internal static object NewInstance(Type t)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateUnawoken(t);
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException)
			{
				object o = RuntimeHelpers.GetUninitializedObject(t);
				if (o is Object uo) { uo.GetInstanceID(); Engine.RegisterObject(uo); }
				return o;
			}
		}

		// Deep copy of a serialized value; Object references go through remap.
		internal static object Copy(object value, Type declared, Func<Object, Object> remap, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return remap(o);
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
			if (depth > 10) return null;
			if (t.IsArray)
			{
				Array src = (Array)value;
				Type et = t.GetElementType();
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), et, remap, depth + 1), i);
				return dst;
			}
			if (IsList(t))
			{
				IList src = (IList)value;
				Type et = t.GetGenericArguments()[0];
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object e in src) dst.Add(Copy(e, et, remap, depth + 1));
				return dst;
			}
			if (t.IsValueType && IsEngineType(t)) return value;
			if (!IsSerializableType(t)) return t.IsValueType ? value : null;
			object copy = NewInstance(t);
			CopyFields(value, copy, remap, depth + 1);
			return copy;
		}

		internal static void CopyFields(object from, object to, Func<Object, Object> remap, int depth)
		{
			foreach (FieldInfo f in Get(to.GetType()))
				f.SetValue(to, Copy(f.GetValue(from), f.FieldType, remap, depth));
		}
	}
}

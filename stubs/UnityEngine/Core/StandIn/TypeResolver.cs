// Stand-in for Unity's type lookup by name (prefab files, CreateInstance(string)).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class TypeResolver
	{
		static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

		static int Rank(Assembly a)
		{
			string n = a.GetName().Name;
			if (n == "Assembly-CSharp") return 0;
			if (n == "UnityEngine") return 1;
			if (n.StartsWith("System") || n == "mscorlib" || n == "netstandard" || n.StartsWith("Microsoft")) return 3;
			return 2;
		}

		static bool s_ReferencesLoaded;

		// The plugin assemblies that the game references load only when first used; a prefab may name their types before that.
		static void LoadGameReferences()
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (!s_ReferencesLoaded && a.GetName().Name == "Assembly-CSharp")
				{
					s_ReferencesLoaded = true;
					foreach (AssemblyName r in a.GetReferencedAssemblies())
						try { Assembly.Load(r); } catch (Exception) { }
				}
		}

		public static Type Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(name, out Type cached)) return cached;
				LoadGameReferences();
				Type best = null;
				int bestRank = int.MaxValue;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					int rank = Rank(a);
					if (rank >= bestRank) continue;
					Type t = a.GetType(name, false);
					if (t == null)
					{
						Type[] types;
						try { types = a.GetTypes(); }
						catch (ReflectionTypeLoadException e) { types = e.Types; }
						foreach (Type x in types)
							if (x != null && (x.Name == name || x.FullName == name))
							{
								t = x;
								break;
							}
					}
					if (t != null) { best = t; bestRank = rank; }
				}
				if (best != null) s_Cache[name] = best;
				return best;
			}
		}
	}
}

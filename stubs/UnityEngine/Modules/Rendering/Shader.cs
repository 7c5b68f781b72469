// Stand-in for UnityEngine.Shader (Unity engine): a named shader; property names map to stable ids.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		private static readonly List<string> _names = new List<string>();

		public Shader() { }

		public bool isSupported { get { return true; } }

		// Every shader name is found: the stand-in has no shader files to miss.
		public static Shader Find(string name)
		{
			if (name == null)
				return null;
			lock (_shaders)
			{
				Shader shader;
				if (!_shaders.TryGetValue(name, out shader))
				{
					shader = new Shader();
					shader.name = name;
					_shaders[name] = shader;
				}
				return shader;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (_ids)
			{
				int id;
				if (!_ids.TryGetValue(name ?? "", out id))
				{
					id = _names.Count;
					_names.Add(name ?? "");
					_ids[name ?? ""] = id;
				}
				return id;
			}
		}

		internal static string IdToName(int id)
		{
			lock (_ids)
				return id >= 0 && id < _names.Count ? _names[id] : "#" + id;
		}
	}
}

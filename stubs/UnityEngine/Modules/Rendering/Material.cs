// Stand-in for UnityEngine.Material (Unity engine): a shader and its property values, stored by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		private readonly HashSet<string> _keywords = new HashSet<string>();
		private Shader _shader;

		public Material(Shader shader)
		{
			_shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			if (source == null)
				return;
			_shader = source._shader;
			foreach (KeyValuePair<string, object> pair in source._values)
				_values[pair.Key] = pair.Value;
			foreach (string keyword in source._keywords)
				_keywords.Add(keyword);
			renderQueue = source.renderQueue;
			name = source.name;
		}

		// For blank placeholder materials made by reflection.
		public Material() : this(Shader.Find("Standard")) { }

		internal static Material CreateDefault()
		{
			var material = new Material(Shader.Find("Standard"));
			material.name = "Default-Material";
			return material;
		}

		public Shader shader
		{
			get { return _shader; }
			set { _shader = value; }
		}

		public int renderQueue { get; set; } = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public string[] shaderKeywords { get { return new List<string>(_keywords).ToArray(); } }

		public bool HasProperty(string name) { return _values.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		public bool HasProperty(int nameID) { return HasProperty(Shader.IdToName(nameID)); }

		public void SetColor(string name, Color value) { _values[name] = value; }
		public void SetColor(int nameID, Color value) { SetColor(Shader.IdToName(nameID), value); }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public Color GetColor(int nameID) { return GetColor(Shader.IdToName(nameID)); }

		public void SetFloat(string name, float value) { _values[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IdToName(nameID), value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.IdToName(nameID)); }

		public void SetInt(string name, int value) { _values[name] = (float)value; }
		public int GetInt(string name) { return (int)Get(name, 0f); }

		public void SetVector(string name, Vector4 value) { _values[name] = value; }
		public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IdToName(nameID), value); }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }

		public void SetTexture(string name, Texture value) { _values[name] = value; }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IdToName(nameID), value); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public Texture GetTexture(int nameID) { return GetTexture(Shader.IdToName(nameID)); }

		public void SetTextureOffset(string name, Vector2 value) { _values[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { _values[name + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }

		public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return _keywords.Contains(keyword); }

		private T Get<T>(string name, T fallback)
		{
			object value;
			if (name != null && _values.TryGetValue(name, out value) && value is T)
				return (T)value;
			return fallback;
		}
	}
}

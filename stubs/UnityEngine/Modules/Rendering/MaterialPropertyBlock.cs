// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine): per-renderer material overrides, stored by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public bool isEmpty { get { return _values.Count == 0; } }

		public void Clear() { _values.Clear(); }
		public void SetColor(string name, Color value) { _values[name] = value; }
		public void SetFloat(string name, float value) { _values[name] = value; }
		public void SetTexture(string name, Texture value) { _values[name] = value; }
		public void SetVector(string name, Vector4 value) { _values[name] = value; }
		public Color GetColor(string name) { object v; return _values.TryGetValue(name, out v) && v is Color ? (Color)v : default(Color); }
		public float GetFloat(string name) { object v; return _values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			_values.Clear();
			foreach (KeyValuePair<string, object> pair in other._values)
				_values[pair.Key] = pair.Value;
		}
	}
}

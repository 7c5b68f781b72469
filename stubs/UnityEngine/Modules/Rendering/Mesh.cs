// Stand-in for UnityEngine.Mesh (Unity engine): vertex, uv, colour and triangle arrays stored; bounds computed.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector3[] _normals = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private Color[] _colors = new Color[0];
		private int[] _triangles = new int[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = value == null ? new int[0] : (int[])value.Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds { get; set; }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_colors = new Color[0];
			_triangles = new int[0];
			bounds = default(Bounds);
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = default(Bounds);
				return;
			}
			var b = new Bounds(_vertices[0], Vector3.zero);
			for (int i = 1; i < _vertices.Length; i++)
				b.Encapsulate(_vertices[i]);
			bounds = b;
		}

		public void RecalculateNormals()
		{
			var normals = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 n = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				normals[a] += n;
				normals[b] += n;
				normals[c] += n;
			}
			for (int i = 0; i < normals.Length; i++)
				normals[i] = normals[i].normalized;
			_normals = normals;
		}

		// Joins the meshes into this one; with useMatrices each is moved by its transform (submeshes are not kept apart).
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var vertices = new List<Vector3>();
			var uv = new List<Vector2>();
			var colors = new List<Color>();
			var triangles = new List<int>();
			bool anyColors = false;
			foreach (CombineInstance instance in combine)
			{
				if (instance.mesh == null)
					continue;
				Mesh m = instance.mesh;
				int offset = vertices.Count;
				for (int i = 0; i < m._vertices.Length; i++)
				{
					vertices.Add(useMatrices ? instance.transform.MultiplyPoint3x4(m._vertices[i]) : m._vertices[i]);
					uv.Add(i < m._uv.Length ? m._uv[i] : Vector2.zero);
					colors.Add(i < m._colors.Length ? m._colors[i] : Color.white);
				}
				anyColors |= m._colors.Length > 0;
				foreach (int index in m._triangles)
					triangles.Add(index + offset);
			}
			_vertices = vertices.ToArray();
			_uv = uv.ToArray();
			_colors = anyColors ? colors.ToArray() : new Color[0];
			_triangles = triangles.ToArray();
			_normals = new Vector3[0];
			RecalculateBounds();
		}

		internal Mesh Copy()
		{
			var copy = new Mesh();
			copy.name = name + " Instance";
			copy._vertices = (Vector3[])_vertices.Clone();
			copy._normals = (Vector3[])_normals.Clone();
			copy._uv = (Vector2[])_uv.Clone();
			copy._colors = (Color[])_colors.Clone();
			copy._triangles = (int[])_triangles.Clone();
			copy.bounds = bounds;
			return copy;
		}
	}
}

// Stand-in for UnityEngine.UI.VertexHelper (Unity engine): a list of UI vertices and triangles that mesh effects edit.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		private readonly List<int> m_Indices = new List<int>();

		public VertexHelper()
		{
		}

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public int currentVertCount
		{
			get { return m_Vertices.Count; }
		}

		public int currentIndexCount
		{
			get { return m_Indices.Count; }
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = m_Vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			m_Vertices[i] = vertex;
		}

		public void AddVert(UIVertex v)
		{
			m_Vertices.Add(v);
		}

		public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position;
			v.color = color;
			v.uv0 = uv0;
			m_Vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		// Each triangle's three vertices in turn.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			if (stream == null)
				return;
			stream.Clear();
			foreach (int index in m_Indices)
				stream.Add(m_Vertices[index]);
		}

		// Every three vertices of the stream make one triangle.
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
				return;
			int start = m_Vertices.Count;
			m_Vertices.AddRange(verts);
			for (int i = 0; i + 2 < verts.Count; i += 3)
				AddTriangle(start + i, start + i + 1, start + i + 2);
		}

		public void Dispose()
		{
			Clear();
		}
	}
}

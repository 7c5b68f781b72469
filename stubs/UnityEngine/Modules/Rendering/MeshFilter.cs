// Stand-in for UnityEngine.MeshFilter (Unity engine): holds the mesh of its renderer (".mesh" gives this filter its
// own copy, as Unity does).
using System;

namespace UnityEngine
{
	public class MeshFilter : Component
	{
		private Mesh _mesh;
		[NonSerialized] private bool _instanced;

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set
			{
				_mesh = value;
				_instanced = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (!_instanced)
				{
					_mesh = _mesh == null ? new Mesh() : _mesh.Copy();
					_instanced = true;
				}
				return _mesh;
			}
			set
			{
				_mesh = value;
				_instanced = true;
			}
		}
	}
}

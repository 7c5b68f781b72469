// Stand-in for UnityEngine.MeshCollider (Unity engine): rays hit the bounds of its mesh.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		public override Bounds bounds
		{
			get { return sharedMesh == null ? base.bounds : MeshBounds.ToWorld(sharedMesh.bounds, transform); }
		}
	}
}

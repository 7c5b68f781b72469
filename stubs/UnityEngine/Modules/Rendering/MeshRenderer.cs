// Stand-in for UnityEngine.MeshRenderer (Unity engine): renders the MeshFilter's mesh (nothing is drawn); bounds come
// from that mesh placed by the transform.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		public override Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
					return base.bounds;
				return MeshBounds.ToWorld(mesh.bounds, transform);
			}
		}
	}

	// Moves local bounds to world space (axis-aligned box round the transformed corners).
	internal static class MeshBounds
	{
		public static Bounds ToWorld(Bounds local, Transform t)
		{
			Vector3 min = local.min, max = local.max;
			var result = new Bounds(t.TransformPoint(local.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
				result.Encapsulate(t.TransformPoint(corner));
			}
			return result;
		}
	}
}

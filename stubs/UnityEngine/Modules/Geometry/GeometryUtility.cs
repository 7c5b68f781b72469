// Stand-in for UnityEngine.GeometryUtility (Unity engine): a camera's frustum planes (normals pointing inwards) and
// the bounds-against-planes test.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		// Order as Unity: left, right, bottom, top, near, far.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 nbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n));
			Vector3 nbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 ntl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n));
			Vector3 ntr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 fbl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f));
			Vector3 fbr = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 ftl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
			Vector3 ftr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
			Vector3 center = (nbl + ntr + fbl + ftr) * 0.25f;
			return new[]
			{
				Inward(nbl, ntl, fbl, center),
				Inward(nbr, fbr, ntr, center),
				Inward(nbl, fbl, nbr, center),
				Inward(ntl, ntr, ftl, center),
				Inward(nbl, nbr, ntl, center),
				Inward(fbl, ftl, fbr, center)
			};
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane plane in planes)
			{
				Vector3 nrm = plane.normal;
				float r = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
				if (Vector3.Dot(nrm, c) + plane.distance + r < 0f)
					return false;
			}
			return true;
		}

		private static Plane Inward(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
		{
			Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
			if (Vector3.Dot(normal, inside - a) < 0f)
				normal = -normal;
			return new Plane(normal, -Vector3.Dot(normal, a));
		}
	}
}

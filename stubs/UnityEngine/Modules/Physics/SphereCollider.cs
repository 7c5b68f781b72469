// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere (center, radius scaled by the largest axis).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		private Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		private float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f)); } }

		internal override bool Intersect(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction);
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0f)
				return false; // starts inside
			float disc = b * b - cc;
			if (b > 0f || disc < 0f)
				return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t > maxDistance)
				return false;
			distance = t;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}
	}
}

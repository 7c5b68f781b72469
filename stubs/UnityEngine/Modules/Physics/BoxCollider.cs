// Stand-in for UnityEngine.BoxCollider (Unity engine): a box (center, size in local space) that rays hit.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds { get { return MeshBounds.ToWorld(new Bounds(center, size), transform); } }

		// Slab test in the box's local space (the transform's rotation and scale included).
		internal override bool Intersect(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1; t1 = t2; t2 = tmp;
					s = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axis = i;
					sign = s;
				}
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			if (tMax < 0f)
				return false;
			float t = tMin >= 0f ? tMin : 0f; // from inside: Unity reports no hit for the box it starts in
			if (tMin < 0f)
				return false;
			Vector3 localHit = o + d * t;
			Vector3 worldHit = transform.TransformPoint(localHit);
			distance = (worldHit - ray.origin).magnitude;
			if (distance > maxDistance)
				return false;
			Vector3 localNormal = Vector3.zero;
			if (axis >= 0)
				localNormal[axis] = sign;
			normal = (transform.TransformPoint(localHit + localNormal) - worldHit).normalized;
			return true;
		}
	}
}

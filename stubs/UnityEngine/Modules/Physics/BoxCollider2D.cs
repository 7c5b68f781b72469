// Stand-in for UnityEngine.BoxCollider2D (Unity engine): a rectangle (offset, size in local space).
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public override Bounds bounds
		{
			get { return MeshBounds.ToWorld(new Bounds(offset, new Vector3(size.x, size.y, 0f)), transform); }
		}

		internal override bool ContainsPoint(Vector2 point)
		{
			Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Mathf.Abs(local.x - offset.x) <= size.x * 0.5f && Mathf.Abs(local.y - offset.y) <= size.y * 0.5f;
		}

		internal override bool Intersect(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			distance = 0f;
			normal = Vector2.zero;
			float z = transform.position.z;
			Vector3 o = transform.InverseTransformPoint(new Vector3(origin.x, origin.y, z));
			Vector3 d = transform.InverseTransformPoint(new Vector3(origin.x + direction.x, origin.y + direction.y, z)) - o;
			Vector2 min = offset - size * 0.5f, max = offset + size * 0.5f;
			if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y)
			{
				// Unity reports a hit at the origin (distance 0, fraction 0) for a ray starting inside.
				normal = -direction;
				return true;
			}
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 2; i++)
			{
				float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y;
				float lo = i == 0 ? min.x : min.y, hi = i == 0 ? max.x : max.y;
				if (Mathf.Abs(di) < 1e-9f)
				{
					if (oi < lo || oi > hi)
						return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di, s = -1f;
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
			if (tMin < 0f)
				return false;
			Vector3 localHit = o + d * tMin;
			Vector3 worldHit = transform.TransformPoint(localHit);
			distance = ((Vector2)worldHit - origin).magnitude;
			if (distance > maxDistance)
				return false;
			Vector3 localNormal = axis == 0 ? new Vector3(sign, 0f, 0f) : new Vector3(0f, sign, 0f);
			normal = ((Vector2)(transform.TransformPoint(localHit + localNormal) - worldHit)).normalized;
			return true;
		}
	}
}

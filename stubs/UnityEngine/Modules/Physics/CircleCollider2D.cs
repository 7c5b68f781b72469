// Stand-in for UnityEngine.CircleCollider2D (Unity engine): a circle (offset, radius scaled by the larger axis).
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		private Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }

		private float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}

		public override Bounds bounds
		{
			get { return new Bounds(WorldCenter, new Vector3(WorldRadius * 2f, WorldRadius * 2f, 0f)); }
		}

		internal override bool ContainsPoint(Vector2 point)
		{
			return (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius;
		}

		internal override bool Intersect(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			distance = 0f;
			normal = Vector2.zero;
			Vector2 c = WorldCenter;
			float r = WorldRadius;
			Vector2 m = origin - c;
			float cc = Vector2.Dot(m, m) - r * r;
			if (cc <= 0f)
			{
				normal = -direction;
				return true;
			}
			float b = Vector2.Dot(m, direction);
			float disc = b * b - cc;
			if (b > 0f || disc < 0f)
				return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t > maxDistance)
				return false;
			distance = t;
			normal = (origin + direction * t - c).normalized;
			return true;
		}
	}
}

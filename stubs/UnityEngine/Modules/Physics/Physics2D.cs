// Stand-in for UnityEngine.Physics2D (Unity engine): ray casts and point tests against the 2D colliders of active
// objects; a zero direction tests the origin point (the usual "what is under this point" cast); no simulation.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;

		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction, distance, DefaultRaycastLayers); }

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, direction, distance, layerMask).ToArray();
		}

		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }

		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			foreach (Collider2D collider in Colliders(layerMask))
				if (collider.ContainsPoint(point))
					return collider;
			return null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			var result = new List<Collider2D>();
			foreach (Collider2D collider in Colliders(layerMask))
				if (collider.ContainsPoint(point))
					result.Add(collider);
			return result.ToArray();
		}

		private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			bool zero = direction.sqrMagnitude < 1e-12f;
			Vector2 dir = zero ? Vector2.zero : direction.normalized;
			foreach (Collider2D collider in Colliders(layerMask))
			{
				if (zero)
				{
					if (collider.ContainsPoint(origin))
						hits.Add(new RaycastHit2D(collider, origin, Vector2.zero, 0f, 0f));
					continue;
				}
				float d;
				Vector2 normal;
				if (collider.Intersect(origin, dir, distance, out d, out normal))
				{
					float fraction = float.IsInfinity(distance) || distance <= 0f ? d : d / distance;
					hits.Add(new RaycastHit2D(collider, origin + dir * d, normal, d, fraction));
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		private static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
			{
				if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy)
					continue;
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				if (collider.isTrigger && !queriesHitTriggers)
					continue;
				yield return collider;
			}
		}
	}
}

// Stand-in for UnityEngine.Collider (Unity engine): a 3D shape for the stand-in's ray casts; no simulation.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// World-space axis-aligned bounds (empty at the transform's position for shapes the stand-in does not model).
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// Distance along the ray to the first hit, and the hit's normal; false if missed.
		internal virtual bool Intersect(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			float d;
			normal = -ray.direction;
			if (bounds.IntersectRay(ray, out d) && d <= maxDistance)
			{
				distance = d;
				return true;
			}
			distance = 0f;
			return false;
		}
	}
}

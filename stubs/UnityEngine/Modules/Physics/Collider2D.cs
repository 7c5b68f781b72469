// Stand-in for UnityEngine.Collider2D (Unity engine): a 2D shape (in the XY plane) for the stand-in's ray casts.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }

		public bool OverlapPoint(Vector2 point) { return ContainsPoint(point); }

		internal virtual bool ContainsPoint(Vector2 point) { return false; }

		// Distance along the (normalized, 2D) ray to where it enters the shape; false if missed.
		internal virtual bool Intersect(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			distance = 0f;
			normal = Vector2.zero;
			return false;
		}
	}
}

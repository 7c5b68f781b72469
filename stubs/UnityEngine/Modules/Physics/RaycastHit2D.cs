// Stand-in for UnityEngine.RaycastHit2D (Unity engine): what a 2D ray cast hit; true when something was hit.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		private Collider2D _collider;

		internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
		{
			_collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
			this.fraction = fraction;
		}

		public Collider2D collider { get { return _collider; } }
		public Transform transform { get { return _collider != null ? _collider.transform : null; } }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }

		public static implicit operator bool(RaycastHit2D hit) { return hit._collider != null; }
	}
}

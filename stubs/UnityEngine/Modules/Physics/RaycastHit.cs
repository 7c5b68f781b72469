// Stand-in for UnityEngine.RaycastHit (Unity engine): what a 3D ray cast hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		private Collider _collider;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			_collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
		}

		public Collider collider { get { return _collider; } }
		public Transform transform { get { return _collider != null ? _collider.transform : null; } }
		public Rigidbody rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}
}

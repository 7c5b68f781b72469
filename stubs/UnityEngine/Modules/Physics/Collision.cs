// Stand-in for UnityEngine.Collision (Unity engine): the argument of OnCollisionEnter/Stay/Exit; the stand-in runs no
// simulation, so it raises none.
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}

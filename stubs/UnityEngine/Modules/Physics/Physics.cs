// Stand-in for UnityEngine.Physics (Unity engine): ray casts and overlap tests against the colliders of active
// objects (boxes and spheres exactly, other shapes by their bounds); no simulation but trigger messages: after each
// fixed step, OnTriggerEnter(other) goes to the scripts of both objects when a trigger starts to overlap another
// collider (by bounds), one of the two having a Rigidbody, as in Unity.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"
		public const int AllLayers = -1;

		public static bool queriesHitTriggers { get; set; } = true;
		static readonly List<Collider> s_Colliders = new List<Collider>();
		static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray) { RaycastHit hit; return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float maxDistance) { RaycastHit hit; return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			List<RaycastHit> hits = Cast(ray, maxDistance, layerMask, queryTriggerInteraction);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit hit; return Raycast(new Ray(origin, direction), out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit hit; return Raycast(new Ray(origin, direction), out hit, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask); }

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

		// Unity gives RaycastAll's hits in no particular order; the stand-in sorts them nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			return Cast(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			var result = new List<Collider>();
			foreach (Collider collider in Colliders(layerMask, QueryTriggerInteraction.UseGlobal))
			{
				Bounds b = collider.bounds;
				if (b.SqrDistance(position) <= radius * radius)
					result.Add(collider);
			}
			return result.ToArray();
		}

		private static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			var hits = new List<RaycastHit>();
			Ray normalized = new Ray(ray.origin, ray.direction.normalized);
			foreach (Collider collider in Colliders(layerMask, triggers))
			{
				float distance;
				Vector3 normal;
				if (collider.Intersect(normalized, maxDistance, out distance, out normal))
					hits.Add(new RaycastHit(collider, normalized.GetPoint(distance), normal, distance));
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		private static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
		{
			bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy)
					continue;
				if ((layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				if (collider.isTrigger && !hitTriggers)
					continue;
				yield return collider;
			}
		}

		internal static void Register(Collider collider) { s_Colliders.Add(collider); }

		internal static void Reset()
		{
			s_Colliders.Clear();
			s_Contacts.Clear();
		}

		internal static void SendTriggerMessages()
		{
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			var contacts = new HashSet<(Collider, Collider)>();
			if (s_Colliders.Exists(c => c.isTrigger))
			{
				List<Collider> live = s_Colliders.FindAll(c => c.enabled && !c.gameObject.m_IsAsset && c.gameObject.activeInHierarchy);
				for (int i = 0; i < live.Count; i++)
					for (int j = i + 1; j < live.Count; j++)
					{
						Collider a = live[i], b = live[j];
						if (!a.isTrigger && !b.isTrigger || a.attachedRigidbody == null && b.attachedRigidbody == null || !a.bounds.Intersects(b.bounds))
							continue;
						contacts.Add((a, b));
						if (s_Contacts.Contains((a, b)))
							continue;
						Lifecycle.SendMessage(a.gameObject, "OnTriggerEnter", b);
						Lifecycle.SendMessage(b.gameObject, "OnTriggerEnter", a);
					}
			}
			s_Contacts = contacts;
		}
	}

	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
}

// Stands in for the Unity engine: Physics, ray and sphere queries over the colliders, and the trigger/collision step.
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"
		const int AllLayers = ~0;
		static readonly bool[,] s_Ignore = new bool[32, 32];
		// The touching pairs of the last fixed step, the collider with the lower id first.
		static Dictionary<(Collider, Collider), bool> s_Contacts = new Dictionary<(Collider, Collider), bool>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			s_Ignore[layer1, layer2] = ignore;
			s_Ignore[layer2, layer1] = ignore;
		}

		internal static bool Collides(int layer1, int layer2) => !s_Ignore[layer1 & 31, layer2 & 31];

		// The colliders taking part: enabled, on active scene objects.
		internal static IEnumerable<Collider> Live()
		{
			foreach (Collider c in Engine.s_Colliders.ToArray())
				if (!c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy) yield return c;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, 0f, maxDistance, layerMask, out hitInfo);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, 0f, maxDistance, layerMask, out _);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
			Cast(start, end - start, 0f, (end - start).magnitude, layerMask, out hitInfo);

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, radius, maxDistance, layerMask, out hitInfo);

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			CastAll(origin, direction, 0f, maxDistance, layerMask).ToArray();

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.GetShape(out Shape s) && s.Distance(position) <= radius) found.Add(c);
			return found.ToArray();
		}

		static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hit)
		{
			hit = default;
			bool any = false;
			foreach (RaycastHit h in CastAll(origin, direction, radius, maxDistance, layerMask))
				if (!any || h.distance < hit.distance) { hit = h; any = true; }
			return any;
		}

		// Every collider that the ray (a sphere of the radius when swept) meets, with where it meets it.
		static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f) return hits;
			foreach (Collider c in Live())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.GetShape(out Shape s)) continue;
				if (s.Cast(origin, dir, maxDistance, radius, out float d, out Vector3 n))
					hits.Add(new RaycastHit { point = origin + dir * d - n * radius, normal = n, distance = d, collider = c });
			}
			return hits;
		}

		// One fixed step: bodies move, then the overlapping pairs get their Enter/Stay/Exit messages.
		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in Engine.s_Bodies.ToArray()) rb.Step(dt);
			List<(Collider c, Shape s, Rigidbody rb)> live = new List<(Collider, Shape, Rigidbody)>();
			foreach (Collider c in Live())
			{
				Rigidbody rb = c.attachedRigidbody;
				if (rb != null && !rb.detectCollisions) continue;
				if (c.GetShape(out Shape s)) live.Add((c, s, rb));
			}
			Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
			// Only pairs with a body (a Rigidbody or a CharacterController) on at least one side.
			for (int i = 0; i < live.Count; i++)
			{
				if (live[i].rb == null && !(live[i].c is CharacterController)) continue;
				for (int j = 0; j < live.Count; j++)
				{
					var (a, sa, ra) = live[i];
					var (b, sb, rb) = live[j];
					bool bBody = rb != null || b is CharacterController;
					if (j == i || bBody && j < i) continue;
					if ((ra != null && ra == rb) || a.gameObject == b.gameObject) continue;
					if (!Collides(a.gameObject.layer, b.gameObject.layer) || !sa.Overlaps(sb)) continue;
					now[a.m_Id < b.m_Id ? (a, b) : (b, a)] = a.isTrigger || b.isTrigger;
				}
			}
			Dictionary<(Collider, Collider), bool> before = s_Contacts;
			s_Contacts = now;
			foreach (var pair in now)
			{
				bool stays = before.ContainsKey(pair.Key);
				if (pair.Value) Both(pair.Key, stays ? "OnTriggerStay" : "OnTriggerEnter", true);
				else if (!stays) Both(pair.Key, "OnCollisionEnter", false);
			}
			// A pair ends with Exit only while both sides still take part (Unity sends none on disable or destroy).
			foreach (var pair in before)
			{
				var (a, b) = pair.Key;
				if (now.ContainsKey(pair.Key) || !Takes(a) || !Takes(b)) continue;
				Both(pair.Key, pair.Value ? "OnTriggerExit" : "OnCollisionExit", pair.Value);
			}
		}

		static bool Takes(Collider c) => !c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy;

		static void Both((Collider a, Collider b) pair, string message, bool trigger)
		{
			To(pair.a, pair.b, message, trigger);
			To(pair.b, pair.a, message, trigger);
		}

		// To the collider's object, and to its body's object when that is another one.
		static void To(Collider self, Collider other, string message, bool trigger)
		{
			object arg = trigger ? other : (object)new Collision(other.gameObject);
			Messages.Send(self.gameObject, message, arg, false);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Messages.Send(rb.gameObject, message, arg, false);
		}
	}
}

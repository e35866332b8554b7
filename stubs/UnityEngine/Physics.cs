// Stand-in for the Unity engine: plain physics (bodies integrate their forces; rays and contacts use collider bounds).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<long> contacts = new HashSet<long>();

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			contacts.Clear();
		}

		// Enabled, solid colliders of the scene; wheels only look for ground.
		static Collider[] Colliders()
		{
			// Triggers are left out of both rays and contacts; Unity's rays hit triggers by
			// default, and trigger overlaps raise OnTriggerEnter.
			return Host.components.OfType<Collider>().Where(c => c.enabled && !c.isTrigger && !(c is WheelCollider) && c.gameObject.activeInHierarchy).ToArray();
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Cast(start, (end - start).normalized, (end - start).magnitude, null, out hitInfo, layerMask);
		}

		// The nearest box entered from outside along the ray, skipping the colliders of one body
		// and those on layers outside the mask.
		internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, Rigidbody ignore, out RaycastHit hitInfo, int layerMask = -1)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider c in Colliders())
			{
				if ((ignore != null && c.attachedRigidbody == ignore) || (layerMask & (1 << c.gameObject.layer)) == 0 || !Slab(c.bounds, origin, direction, out float t, out Vector3 n))
					continue;
				if (t <= maxDistance && t < hitInfo.distance)
					hitInfo = new RaycastHit { point = origin + direction * t, normal = n, distance = t, collider = c };
			}
			return hitInfo.collider != null;
		}

		static bool Slab(Bounds b, Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			float tMin = 0f;
			float tMax = float.PositiveInfinity;
			t = 0f;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < b.min[i] || o[i] > b.max[i])
						return false;
					continue;
				}
				float t1 = (b.min[i] - o[i]) / d[i];
				float t2 = (b.max[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				if (t1 >= tMin)
				{
					tMin = t1;
					normal = Vector3.zero;
					normal[i] = -Mathf.Sign(d[i]);
				}
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			t = tMin;
			return normal != Vector3.zero;
		}

		// One fixed step: wheels push their bodies, bodies move, then OnCollisionEnter for pairs of colliders that start to overlap.
		internal static void Simulate(float dt)
		{
			foreach (WheelCollider wheel in Host.components.OfType<WheelCollider>().Where(w => w.enabled && w.gameObject.activeInHierarchy).ToArray())
				wheel.Suspend();
			foreach (Rigidbody body in Host.components.OfType<Rigidbody>().Where(b => b.gameObject.activeInHierarchy).ToArray())
				body.Integrate(dt);
			Collider[] all = Colliders();
			Bounds[] bounds = all.Select(c => c.bounds).ToArray();
			Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
			var now = new HashSet<long>();
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !Overlap(bounds[i], bounds[j]))
						continue;
					long key = ((long)all[i].GetInstanceID() << 32) | (uint)all[j].GetInstanceID();
					now.Add(key);
					if (!contacts.Contains(key))
					{
						Enter(all[i], bodies[i], all[j], bodies[j]);
						Enter(all[j], bodies[j], all[i], bodies[i]);
					}
				}
			}
			// Only enter events exist here; Unity also sends OnCollisionStay while a pair keeps
			// touching and OnCollisionExit when it parts.
			contacts = now;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
		}

		static void Enter(Collider self, Rigidbody selfBody, Collider other, Rigidbody otherBody)
		{
			var collision = new Collision
			{
				collider = other,
				rigidbody = otherBody,
				relativeVelocity = (selfBody != null ? selfBody.velocity : Vector3.zero) - (otherBody != null ? otherBody.velocity : Vector3.zero)
			};
			GameObject target = selfBody != null ? selfBody.gameObject : self.gameObject;
			foreach (Component c in target.components.ToArray())
				Host.Send(c, "OnCollisionEnter", collision);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			// This is always the collider's transform here; Unity gives the hit Rigidbody's
			// transform when the collider has one.
			get { return collider != null ? collider.transform : null; }
		}
	}
}

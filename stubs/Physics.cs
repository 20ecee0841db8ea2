// Stand-in of the Unity engine (see README.md): plain 2D physics without rotation. Colliders are
// axis-aligned boxes; bodies fall, move by their velocity and are pushed out of solid colliders, and
// the collision and trigger messages go to both objects as in Unity. Raycast, CircleCast and
// OverlapCircleAll skip trigger colliders (the project's "Queries Hit Triggers" setting is off). Physics.Raycast does 3D boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }
	/// <summary>
	/// Only Force exists here; Unity's ForceMode also has Acceleration, Impulse and VelocityChange.
	/// </summary>
	public enum ForceMode { Force }

	public class Rigidbody2D : Component
	{
		internal Vector2 force;
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public bool isKinematic;
		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity += f / mass;
			else force += f;
		}
		/// <summary>
		/// Divides by mass, where Unity uses the body's rotational inertia. Step never applies
		/// angularVelocity, so bodies never turn, unlike Unity.
		/// </summary>
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) { angularVelocity += mode == ForceMode2D.Impulse ? torque / mass : torque / mass * Time.fixedDeltaTime; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
		internal Vector2 Center
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			}
		}
		internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfSize
		{
			get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) / 2f; }
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 HalfSize
		{
			// The circle is treated as a square of half size r, so its corners collide and are
			// cast against, unlike Unity's round shape.
			get { Vector3 s = transform.lossyScale; float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); return new Vector2(r, r); }
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
	}

	public class Collision2D
	{
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		const float Touching = 0.01f;
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		internal static void ResetState()
		{
			gravity = new Vector2(0f, -9.81f);
			contacts = new HashSet<(Collider2D, Collider2D)>();
		}

		static Collider2D[] Colliders() { return Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToArray(); }

		// The default mask is Unity's DefaultRaycastLayers: every layer but Ignore Raycast (2).
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = ~(1 << 2))
		{
			return Cast(origin, Vector2.zero, direction, distance, layerMask);
		}

		/// <summary>
		/// The default mask here is every layer. Unity's default is DefaultRaycastLayers, which
		/// leaves out Ignore Raycast.
		/// </summary>
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
		{
			return Cast(origin, new Vector2(radius, radius), direction, distance, layerMask);
		}

		// The live colliders whose box comes within the radius of the point, triggers skipped as in the casts.
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			return Colliders().Where(c =>
			{
				Vector2 min = c.Center - c.HalfSize, max = c.Center + c.HalfSize;
				return !c.isTrigger && Vector2.Distance(point, new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y))) <= radius;
			}).ToArray();
		}

		// The nearest collider that a point (or a box of half size 'extent') meets moving along the direction.
		static RaycastHit2D Cast(Vector2 origin, Vector2 extent, Vector2 direction, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			RaycastHit2D best = new RaycastHit2D();
			float bestT = float.MaxValue;
			foreach (Collider2D c in Colliders())
			{
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector2 half = c.HalfSize + extent, min = c.Center - half, max = c.Center + half;
				bool inside = origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y;
				float t;
				Vector2 normal;
				if (inside)
				{
					t = 0f;
					normal = -dir;
				}
				else if (!Slab(origin, dir, min, max, out t, out normal) || t > distance) continue;
				if (t >= bestT) continue;
				bestT = t;
				best = new RaycastHit2D { point = origin + dir * t, normal = normal, distance = t, collider = c };
			}
			return best;
		}

		static bool Slab(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t, out Vector2 normal)
		{
			float tmin = float.MinValue, tmax = float.MaxValue;
			normal = Vector2.zero;
			t = 0f;
			for (int axis = 0; axis < 2; axis++)
			{
				float oa = o[axis], da = d[axis];
				if (Mathf.Abs(da) < 1e-8f)
				{
					if (oa < min[axis] || oa > max[axis]) return false;
					continue;
				}
				float t1 = (min[axis] - oa) / da, t2 = (max[axis] - oa) / da;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin)
				{
					tmin = t1;
					normal = Vector2.zero;
					normal[axis] = -Mathf.Sign(da);
				}
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmin < 0f) return false;
			t = tmin;
			return true;
		}

		// Penetration of a into b along the shortest way out, as the push that moves a out (zero when apart).
		static bool Overlap(Collider2D a, Collider2D b, float margin, out Vector2 push)
		{
			Vector2 d = a.Center - b.Center, h = a.HalfSize + b.HalfSize;
			float ox = h.x - Mathf.Abs(d.x), oy = h.y - Mathf.Abs(d.y);
			push = Vector2.zero;
			if (ox < -margin || oy < -margin) return false;
			if (ox < oy) push.x = Mathf.Max(ox, 0f) * (d.x < 0f ? -1f : 1f);
			else push.y = Mathf.Max(oy, 0f) * (d.y < 0f ? -1f : 1f);
			return true;
		}

		internal static void Step(float dt)
		{
			Collider2D[] colliders = Colliders();
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
			{
				if (body.isKinematic) continue;
				body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
				body.force = Vector2.zero;
				body.transform.position += (Vector3)(body.velocity * dt);
				foreach (Collider2D own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
					foreach (Collider2D other in colliders)
					{
						if (other.isTrigger || other.attachedRigidbody == body || !Overlap(own, other, 0f, out Vector2 push) || push == Vector2.zero) continue;
						body.transform.position += (Vector3)push;
						Vector2 n = push.normalized;
						float into = Vector2.Dot(body.velocity, n);
						// Only the velocity into the contact is removed. There is no friction or
						// bounce, unlike Unity, where physics materials give both.
						if (into < 0f) body.velocity -= n * into;
					}
			}
			SendContacts(colliders);
		}

		static void SendContacts(Collider2D[] colliders)
		{
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null || ra == rb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					if (Overlap(a, b, trigger ? 0f : Touching, out Vector2 _)) now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			foreach ((Collider2D, Collider2D) pair in now)
				Send(pair, contacts.Contains(pair) ? "Stay2D" : "Enter2D");
			foreach ((Collider2D, Collider2D) pair in contacts)
				if (!now.Contains(pair)) Send(pair, "Exit2D");
			contacts = now;
		}

		static void Send((Collider2D a, Collider2D b) pair, string when)
		{
			bool trigger = pair.a.isTrigger || pair.b.isTrigger;
			Deliver(pair.a, pair.b, trigger, when);
			Deliver(pair.b, pair.a, trigger, when);
		}

		static void Deliver(Collider2D self, Collider2D other, bool trigger, string when)
		{
			if (self.destroyed || other.destroyed) return;
			object arg = other;
			if (!trigger)
			{
				Vector2 d = self.Center - other.Center, h = self.HalfSize + other.HalfSize;
				Vector2 normal = h.x - Mathf.Abs(d.x) < h.y - Mathf.Abs(d.y) ? new Vector2(Mathf.Sign(d.x), 0f) : new Vector2(0f, Mathf.Sign(d.y));
				Vector2 point = other.Center + Vector2.Scale(normal, other.HalfSize);
				if (normal.x == 0f) point.x = Mathf.Clamp(self.Center.x, other.Center.x - other.HalfSize.x, other.Center.x + other.HalfSize.x);
				else point.y = Mathf.Clamp(self.Center.y, other.Center.y - other.HalfSize.y, other.Center.y + other.HalfSize.y);
				arg = new Collision2D
				{
					contacts = new[] { new ContactPoint2D { point = point, normal = normal } }
				};
			}
			string method = (trigger ? "OnTrigger" : "OnCollision") + when;
			List<GameObject> receivers = new List<GameObject> { self.gameObject };
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) receivers.Add(body.gameObject);
			foreach (GameObject g in receivers)
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour && c.enabledActive && !c.destroyed) Engine.Call(c, method, arg, true);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Behaviour
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Empty: the torque is ignored, where Unity applies it to the body.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
	}

	public static class Physics
	{
		/// <summary>
		/// The default mask here is every layer, where Unity's is DefaultRaycastLayers. Only
		/// BoxCollider is tested, unlike Unity, which tests every collider shape.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			Vector3 dir = ray.direction.normalized;
			foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 s = c.transform.lossyScale, centre = c.transform.position + Vector3.Scale(c.center, s);
				Vector3 half = new Vector3(Mathf.Abs(c.size.x * s.x), Mathf.Abs(c.size.y * s.y), Mathf.Abs(c.size.z * s.z)) / 2f;
				// tmin starts at 0, so a ray whose origin is inside a box hits it at distance 0.
				// Unity's Physics.Raycast does not detect a collider its origin is inside.
				float tmin = 0f, tmax = maxDistance;
				bool hit = true;
				for (int axis = 0; axis < 3 && hit; axis++)
				{
					float o = ray.origin[axis], d = dir[axis], lo = centre[axis] - half[axis], hi = centre[axis] + half[axis];
					if (Mathf.Abs(d) < 1e-8f) { hit = o >= lo && o <= hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tmin) tmin = t1;
					tmax = Mathf.Min(tmax, t2);
					hit = tmin <= tmax;
				}
				if (!hit || tmin >= best) continue;
				best = tmin;
				hitInfo = new RaycastHit { collider = c };
			}
			return hitInfo.collider != null;
		}
	}
}

// A plain stand-in for the Unity engine's physics types, written for this project: no gravity, no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	// A world-space oriented box: centre, unit axes, half extents.
	internal struct Obb
	{
		public Vector3 c, a0, a1, a2, e;
		public Vector3 Ax(int i) => i == 0 ? a0 : i == 1 ? a1 : a2;
		public float E(int i) => i == 0 ? e.x : i == 1 ? e.y : e.z;
		public float Proj(Vector3 l) => e.x * Mathf.Abs(Vector3.Dot(a0, l)) + e.y * Mathf.Abs(Vector3.Dot(a1, l)) + e.z * Mathf.Abs(Vector3.Dot(a2, l));
		public Vector3 Clamp(Vector3 p)
		{
			var d = p - c;
			return c + a0 * Mathf.Clamp(Vector3.Dot(d, a0), -e.x, e.x) + a1 * Mathf.Clamp(Vector3.Dot(d, a1), -e.y, e.y) + a2 * Mathf.Clamp(Vector3.Dot(d, a2), -e.z, e.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal static readonly List<Collider> all = new List<Collider>();
		internal override void OnAttached() { if (!all.Contains(this)) all.Add(this); }
		internal override void OnDetached() => all.Remove(this);
		internal bool Live => enabled && gameObject.activeInHierarchy;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; }
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		// False when the object is scaled to nothing along an axis.
		internal bool Box(out Obb o)
		{
			var m = transform.localToWorldMatrix;
			o = default;
			Vector3 u0 = new Vector3(m.m00, m.m10, m.m20), u1 = new Vector3(m.m01, m.m11, m.m21), u2 = new Vector3(m.m02, m.m12, m.m22);
			float l0 = u0.magnitude, l1 = u1.magnitude, l2 = u2.magnitude;
			if (l0 < 1e-9f || l1 < 1e-9f || l2 < 1e-9f) return false;
			o.c = m.MultiplyPoint3x4(center);
			o.a0 = u0 / l0; o.a1 = u1 / l1; o.a2 = u2 / l2;
			o.e = new Vector3(Mathf.Abs(size.x) * l0, Mathf.Abs(size.y) * l1, Mathf.Abs(size.z) * l2) * 0.5f;
			return true;
		}
	}

	// Only the type: the stand-in never hits or touches a wheel collider.
	public class WheelCollider : Collider { }

	public class Collider2D : Component
	{
		public bool enabled = true;
		internal static readonly List<Collider2D> all = new List<Collider2D>();
		internal override void OnAttached() { if (!all.Contains(this)) all.Add(this); }
		internal override void OnDetached() => all.Remove(this);
	}

	// An axis-aligned rectangle in the XY plane; the object's rotation is ignored.
	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset, size = Vector2.one;
		internal void Rect(out Vector2 c, out Vector2 h)
		{
			Vector3 p = transform.position, s = transform.lossyScale;
			c = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
			h = new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) * 0.5f;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, maxAngularVelocity = 7;
		public bool isKinematic;
		internal static readonly List<Rigidbody> all = new List<Rigidbody>();
		internal override void OnAttached() { if (!all.Contains(this)) all.Add(this); }
		internal override void OnDetached() => all.Remove(this);
		Vector3 Change(Vector3 f, ForceMode m) => isKinematic ? Vector3.zero : m switch
		{
			ForceMode.Force => f * (Time.fixedDeltaTime / mass),
			ForceMode.Acceleration => f * Time.fixedDeltaTime,
			ForceMode.Impulse => f / mass,
			_ => f
		};
		/// <summary>
		/// The velocity changes at once here, whereas Unity applies added forces during the next
		/// physics step, so in Unity reading velocity right after AddForce shows no change yet.
		/// </summary>
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) => velocity += Change(f, mode);
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, maxDistance, layerMask, out _);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, maxDistance, layerMask, out hitInfo);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) => Cast(start, end - start, (end - start).magnitude, layerMask, out hitInfo);

		// Nearest entry of the ray into a live box collider in the mask; a ray starting inside a box misses it.
		static bool Cast(Vector3 o, Vector3 d, float max, int mask, out RaycastHit hit)
		{
			hit = default;
			float len = d.magnitude;
			if (len < 1e-9f) return false;
			d /= len;
			var all = Collider.all;
			for (int k = 0; k < all.Count; k++)
			{
				// Only box colliders are tested here; Unity's raycast also hits sphere, capsule,
				// mesh and other collider kinds.
				if (!(all[k] is BoxCollider b) || ((1 << b.gameObject.layer) & mask) == 0 || !b.Live || !b.Box(out var box)) continue;
				Vector3 p = o - box.c;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int face = -1;
				for (int i = 0; i < 3; i++)
				{
					Vector3 ax = box.Ax(i);
					float po = Vector3.Dot(p, ax), dd = Vector3.Dot(d, ax), e = box.E(i);
					if (Mathf.Abs(dd) < 1e-9f) { if (po < -e || po > e) { tmax = -1; break; } continue; }
					float t1 = (-e - po) / dd, t2 = (e - po) / dd;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > tmin) { tmin = t1; face = i; }
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax) break;
				}
				if (face < 0 || tmin > tmax || tmin < 0 || tmin > max || (hit.collider is object && tmin >= hit.distance)) continue;
				hit.collider = b;
				hit.distance = tmin;
				hit.point = o + d * tmin;
			}
			return hit.collider is object;
		}

		struct Body { public BoxCollider c; public Rigidbody rb; public Obb o; public float r; }
		struct Touch { public int a, b; public bool enter; public Vector3 point; }
		static readonly List<Body> bodies = new List<Body>();
		static readonly List<Touch> touches = new List<Touch>();
		static readonly List<Rigidbody> moving = new List<Rigidbody>();
		static HashSet<long> prev = new HashSet<long>(), cur = new HashSet<long>();

		// One fixed step: move the rigidbodies, then report the overlaps of their box colliders.
		internal static void Simulate(float dt)
		{
			moving.Clear();
			moving.AddRange(Rigidbody.all);
			foreach (var rb in moving)
			{
				if (rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
				if (rb.angularVelocity.magnitude > rb.maxAngularVelocity) rb.angularVelocity = rb.angularVelocity.normalized * rb.maxAngularVelocity;
				var t = rb.transform;
				if (rb.velocity != Vector3.zero) t.position += rb.velocity * dt;
				float w = rb.angularVelocity.magnitude;
				if (w > 0) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
			}
			// Triggers are left out and no OnTriggerEnter, OnTriggerStay or OnCollisionExit
			// message is ever sent, unlike Unity, which reports all three.
			bodies.Clear();
			foreach (var c in Collider.all)
				if (c is BoxCollider b && !b.isTrigger && b.Live && b.Box(out var o))
					bodies.Add(new Body { c = b, rb = b.attachedRigidbody, o = o, r = o.e.magnitude });
			touches.Clear();
			cur.Clear();
			for (int i = 0; i < bodies.Count; i++)
				for (int j = i + 1; j < bodies.Count; j++)
				{
					Body A = bodies[i], B = bodies[j];
					// As in Unity, a pair needs a moving (non-kinematic) rigidbody on one side.
					if (ReferenceEquals(A.rb, B.rb) || !(A.rb is object && !A.rb.isKinematic || B.rb is object && !B.rb.isKinematic)) continue;
					if ((A.o.c - B.o.c).sqrMagnitude > (A.r + B.r) * (A.r + B.r) || !Overlap(A.o, B.o)) continue;
					long key = A.c.id < B.c.id ? (long)A.c.id << 32 | (uint)B.c.id : (long)B.c.id << 32 | (uint)A.c.id;
					cur.Add(key);
					var p = (A.o.c + B.o.c) * 0.5f;
					for (int k = 0; k < 4; k++) p = B.o.Clamp(A.o.Clamp(p));
					touches.Add(new Touch { a = i, b = j, enter = !prev.Contains(key), point = p });
				}
			(prev, cur) = (cur, prev);
			foreach (var t in touches)
			{
				Body A = bodies[t.a], B = bodies[t.b];
				Send(A, B, t.enter, t.point);
				Send(B, A, t.enter, t.point);
			}
		}

		static void Send(in Body me, in Body other, bool enter, Vector3 point)
		{
			// A side without a rigidbody gets no message here, whereas Unity also sends the
			// collision to a static collider that a moving rigidbody strikes.
			if (me.rb == null || !me.rb.gameObject.activeInHierarchy) return;
			var v = other.rb is object ? other.rb.velocity : Vector3.zero;
			var col = new Collision
			{
				relativeVelocity = me.rb.velocity - v,
				contacts = new[] { new ContactPoint { point = point, thisCollider = me.c, otherCollider = other.c } }
			};
			me.rb.gameObject.SendMessage(enter ? "OnCollisionEnter" : "OnCollisionStay", col, SendMessageOptions.DontRequireReceiver);
		}

		// Separating-axis test.
		static bool Overlap(in Obb a, in Obb b)
		{
			Vector3 t = b.c - a.c;
			for (int i = 0; i < 15; i++)
			{
				Vector3 l;
				if (i < 3) l = a.Ax(i);
				else if (i < 6) l = b.Ax(i - 3);
				else
				{
					l = Vector3.Cross(a.Ax((i - 6) / 3), b.Ax((i - 6) % 3));
					float m = l.magnitude;
					if (m < 1e-3f) continue;
					l /= m;
				}
				float over = a.Proj(l) + b.Proj(l) - Mathf.Abs(Vector3.Dot(t, l));
				if (over <= 1e-5f) return false;
			}
			return true;
		}
	}

	public static class Physics2D
	{
		// Only the point test that the game makes (a zero direction); of several rectangles under the point the one
		// with the smallest z (nearest a camera looking along +z) wins.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			var hit = new RaycastHit2D();
			float bestZ = 0;
			foreach (var c in Collider2D.all)
			{
				if (!(c is BoxCollider2D b) || !b.enabled || ((1 << b.gameObject.layer) & Physics.DefaultRaycastLayers) == 0 || !b.gameObject.activeInHierarchy) continue;
				b.Rect(out var ctr, out var h);
				if (Mathf.Abs(origin.x - ctr.x) > h.x || Mathf.Abs(origin.y - ctr.y) > h.y) continue;
				float z = b.transform.position.z;
				if (hit.collider is object && z >= bestZ) continue;
				bestZ = z;
				hit.collider = b;
			}
			return hit;
		}
	}
}

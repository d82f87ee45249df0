// Stand-in of Unity's physics for running the project's scripts without Unity: box, sphere and
// character-controller colliders, raycasts, rigidbodies integrated each physics step and pushed out
// of solid colliders (no friction or bounce), trigger enter messages, and the layer table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		/// <summary>
		/// Always the collider's own transform in this stub; Unity gives the transform of the
		/// attached Rigidbody when the collider has one.
		/// </summary>
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		// The project's layer table: Unity's built-in layers and the layers the scripts name.
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "BoundaryCube", "Ground" };

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName);
		}
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;

		public abstract Bounds bounds { get; }

		// Distance along a unit ray to the surface, with the surface normal; a ray that starts inside
		// does not hit. radius grows the shape, for sphere casts. Here the shape is the bounding box.
		internal virtual bool Intersect(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal)
		{
			Bounds b = bounds;
			return Slab(origin - b.center, direction, b.extents + Vector3.one * radius, out distance, out normal);
		}

		internal static bool Slab(Vector3 origin, Vector3 direction, Vector3 half, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			if (Mathf.Abs(origin.x) < half.x && Mathf.Abs(origin.y) < half.y && Mathf.Abs(origin.z) < half.z)
				return false;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis], d = direction[axis], h = half[axis];
				if (Mathf.Abs(d) < 1e-9f)
				{
					if (o < -h || o > h)
						return false;
					continue;
				}
				float t1 = (-h - o) / d, t2 = (h - o) / d;
				float sign = -1;
				if (t1 > t2)
				{
					float s = t1; t1 = t2; t2 = s;
					sign = 1;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					normal = Vector3.zero;
					normal[axis] = sign;
				}
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			if (tMin < 0)
				return false;
			distance = tMin;
			return true;
		}

		internal bool Live { get { return !destroyed && gameObject.activeInHierarchy; } }

		internal Rigidbody AttachedBody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return b;
			}
		}

		internal override bool Intersect(Vector3 origin, Vector3 direction, float radius, out float distance, out Vector3 normal)
		{
			// A sphere cast against a box tests the world bounding box grown by the radius, not
			// the rotated box, so a rotated box is hit where its box corners would be; Unity
			// sweeps the sphere against the box itself.
			if (radius > 0)
				return base.Intersect(origin, direction, radius, out distance, out normal);
			Vector3 localOrigin = transform.InverseTransformPoint(origin);
			Vector3 localDir = transform.InverseTransformPoint(origin + direction) - localOrigin;
			bool found = Slab(localOrigin - center, localDir, size * 0.5f, out distance, out normal);
			normal = (transform.rotation * normal).normalized;
			return found;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2); } }

		internal override bool Intersect(Vector3 origin, Vector3 direction, float castRadius, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius + castRadius;
			Vector3 m = origin - c;
			float cc = Vector3.Dot(m, m) - r * r;
			if (cc < 0)
				return false;
			float b = Vector3.Dot(m, direction);
			float disc = b * b - cc;
			if (b > 0 || disc < 0)
				return false;
			distance = -b - Mathf.Sqrt(disc);
			normal = (origin + direction * distance - c).normalized;
			return true;
		}
	}

	// An upright capsule, taken as its bounding box.
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;

		public bool isGrounded { get; private set; }

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
				return new Bounds(transform.position + Vector3.Scale(center, s), new Vector3(r * 2, Mathf.Max(height * Mathf.Abs(s.y), r * 2), r * 2));
			}
		}

		// Moves and stops on solid colliders; grounded when it stands on one after a move that
		// does not go up.
		public void Move(Vector3 motion)
		{
			transform.position += motion;
			transform.position += Physics.PushOut(this, out Vector3 push);
			Bounds below = bounds;
			below.center += Vector3.down * 0.02f;
			isGrounded = push.y > 0 || (motion.y <= 0 && Physics.Solids(this).Any(c => c.bounds.Intersects(below)));
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Stored but never read in this stub, so it changes nothing; in Unity it smooths the
		/// rendered pose between physics steps.
		/// </summary>
		public RigidbodyInterpolation interpolation;
		[NonSerialized] Vector3 force;
		[NonSerialized] Vector3 torque;

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}

		public void AddForce(Vector3 f) { force += f; }

		public void AddTorque(Vector3 t) { torque += t; }

		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		bool Frozen(RigidbodyConstraints c) { return (constraints & c) != 0; }

		internal void Step(float dt)
		{
			if (!isKinematic)
			{
				Vector3 v = velocity + (force / mass) * dt;
				if (useGravity)
					v += Physics.gravity * dt;
				v *= 1f / (1f + drag * dt);
				if (Frozen(RigidbodyConstraints.FreezePositionX)) v.x = 0;
				if (Frozen(RigidbodyConstraints.FreezePositionY)) v.y = 0;
				if (Frozen(RigidbodyConstraints.FreezePositionZ)) v.z = 0;
				// Torque is divided by mass here, where Unity divides it by the body's inertia
				// tensor.
				Vector3 w = angularVelocity + (torque / mass) * dt;
				w *= 1f / (1f + angularDrag * dt);
				if (Frozen(RigidbodyConstraints.FreezeRotationX)) w.x = 0;
				if (Frozen(RigidbodyConstraints.FreezeRotationY)) w.y = 0;
				if (Frozen(RigidbodyConstraints.FreezeRotationZ)) w.z = 0;
				transform.position += v * dt;
				if (w.sqrMagnitude > 0)
					transform.rotation = Quaternion.AngleAxis(w.magnitude * Mathf.Rad2Deg * dt, w) * transform.rotation;
				Collider own = GetComponent<Collider>();
				if (own != null && !own.isTrigger && own.Live)
				{
					transform.position += Physics.PushOut(own, out Vector3 push);
					for (int axis = 0; axis < 3; axis++)
						if (push[axis] != 0 && v[axis] * push[axis] < 0)
							v[axis] = 0;
				}
				velocity = v;
				angularVelocity = w;
			}
			force = Vector3.zero;
			torque = Vector3.zero;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Clear() { touching.Clear(); }

		static IEnumerable<Collider> Colliders { get { return World.components.OfType<Collider>().Where(c => c.Live).ToList(); } }

		// The project's layer collision settings: the BoundaryCube layer touches no layer, so the
		// volume the boids live in neither pushes nor triggers; rays still hit it.
		static IEnumerable<Collider> Touching { get { return Colliders.Where(c => c.gameObject.layer != LayerMask.NameToLayer("BoundaryCube")); } }

		internal static IEnumerable<Collider> Solids(Collider own)
		{
			return Touching.Where(c => !c.isTrigger && c.gameObject != own.gameObject && !c.transform.IsChildOf(own.transform));
		}

		// The smallest move that takes the collider out of every solid collider it overlaps.
		internal static Vector3 PushOut(Collider own, out Vector3 total)
		{
			total = Vector3.zero;
			foreach (Collider other in Solids(own))
			{
				Bounds a = own.bounds;
				a.center += total;
				Bounds b = other.bounds;
				if (!a.Intersects(b))
					continue;
				int axis = -1;
				float best = float.PositiveInfinity, move = 0;
				for (int i = 0; i < 3; i++)
				{
					float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
					float depth = Mathf.Min(up, down);
					if (depth < best)
					{
						best = depth;
						axis = i;
						move = up < down ? up : -down;
					}
				}
				// Touching is not overlapping.
				if (best > 1e-5f)
					total[axis] += move;
			}
			return total;
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody body in World.components.OfType<Rigidbody>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToList())
				body.Step(dt);
			var now = new HashSet<(Collider, Collider)>();
			List<Collider> all = Touching.ToList();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || (a.AttachedBody == null && b.AttachedBody == null))
						continue;
					if (!a.bounds.Intersects(b.bounds))
						continue;
					now.Add((a, b));
					if (!touching.Contains((a, b)))
					{
						// Only OnTriggerEnter is sent in this stub; Unity also sends OnTriggerStay
						// while the pair keeps overlapping and OnTriggerExit when it stops.
						Send(a, b);
						Send(b, a);
					}
				}
			touching = now;
		}

		static void Send(Collider to, Collider other)
		{
			foreach (Component c in to.gameObject.components.ToArray())
				if (c is MonoBehaviour script && World.Runs(script))
					World.CallMessage(script, "OnTriggerEnter", new object[] { other });
		}

		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude == 0)
				return false;
			direction = direction.normalized;
			float nearest = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders)
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				if (c.Intersect(origin, direction, radius, out float distance, out Vector3 normal) && distance <= nearest)
				{
					nearest = distance;
					found = true;
					hitInfo = new RaycastHit { point = origin + direction * distance, normal = normal, distance = distance, collider = c };
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(origin, direction, 0, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Cast(ray.origin, ray.direction, 0, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray.origin, ray.direction, 0, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo)
		{
			return Cast(origin, direction, radius, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}
	}
}

// Stand-in for UnityEngine physics 2D/3D: colliders and bodies hold their shapes and values; queries use plain geometry over the colliders in the scene (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;

		protected abstract IEnumerable<Vector2> Outline();

		public Bounds bounds
		{
			get
			{
				var points = Outline().Select(p => transform.TransformPoint(p + offset)).ToArray();
				if (points.Length == 0) return new Bounds(transform.TransformPoint(offset), Vector3.zero);
				var b = new Bounds(points[0], Vector3.zero);
				foreach (var p in points) b.Encapsulate(p);
				return b;
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		protected override IEnumerable<Vector2> Outline() => Box(size);

		internal static IEnumerable<Vector2> Box(Vector2 size)
		{
			var h = size * 0.5f;
			return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
		}
	}

	public class CapsuleCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(0.5f, 1);
		protected override IEnumerable<Vector2> Outline() => BoxCollider2D.Box(size);
	}

	public class PolygonCollider2D : Collider2D
	{
		List<Vector2[]> _paths = new List<Vector2[]> { new Vector2[0] };

		public Vector2[] points
		{
			get => (Vector2[]) _paths[0].Clone();
			set => _paths[0] = (Vector2[]) value.Clone();
		}

		protected override IEnumerable<Vector2> Outline() => _paths.SelectMany(p => p);
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;
		public bool useFullKinematicContacts;
		public float mass = 1;

		/// <summary>
		/// Sets the transform at once; Unity moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);

		/// <summary>
		/// Changes velocity and angularVelocity at once over a fixed 0.02 step divided by mass,
		/// while Unity applies the force during the next physics step and uses rotational inertia
		/// for turning.
		/// </summary>
		public void AddForceAtPosition(Vector2 force, Vector2 position)
		{
			if (isKinematic || mass <= 0) return;
			velocity += force * (0.02f / mass);
			var arm = position - (Vector2) transform.position;
			angularVelocity += (arm.x * force.y - arm.y * force.x) * 0.02f / mass * Mathf.Rad2Deg;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public float fraction;
	}

	public struct ContactPoint2D { }

	public struct ContactFilter2D
	{
		public bool useTriggers;
		public bool useLayerMask;
		public LayerMask layerMask;
		public bool useDepth;
		public bool useOutsideDepth;
		public float minDepth;
		public float maxDepth;

		public ContactFilter2D SetLayerMask(LayerMask layerMask)
		{
			this.layerMask = layerMask;
			useLayerMask = true;
			return this;
		}
	}

	public struct ColliderDistance2D
	{
		public Vector2 pointA;
		public Vector2 pointB;
		public Vector2 normal;
		public float distance;
		public bool isValid;
		public bool isOverlapped => distance < 0;
	}

	public static class Physics2D
	{
		/// <summary>
		/// Always false here; Unity reports pairs set with Physics2D.IgnoreCollision.
		/// </summary>
		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => false;

		/// <summary>
		/// Ignores angle and tests against each collider's world-axis bounds, not its shape as
		/// Unity does.
		/// </summary>
		public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			var hits = new List<RaycastHit2D>();
			direction = direction.normalized;
			foreach (var collider in Object.FindObjectsOfType<Collider2D>())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				var b = collider.bounds;
				Vector2 min = (Vector2) b.min - size * 0.5f, max = (Vector2) b.max + size * 0.5f;
				if (Physics.Slab(new Vector3(origin.x, origin.y, 0), new Vector3(direction.x, direction.y, 0), new Vector3(min.x, min.y, -1), new Vector3(max.x, max.y, 1), out float t, out Vector3 n) && t <= distance)
					hits.Add(new RaycastHit2D { collider = collider, distance = t, fraction = float.IsInfinity(distance) ? 0 : t / distance, normal = n, point = origin + direction * t });
			}
			int count = 0;
			foreach (var hit in hits.OrderBy(h => h.distance))
				if (count < results.Length) results[count++] = hit;
			return count;
		}

		/// <summary>
		/// Measures between the two colliders' world-axis bounds, not their shapes as Unity does.
		/// </summary>
		public static ColliderDistance2D Distance(Collider2D colliderA, Collider2D colliderB)
		{
			Bounds a = colliderA.bounds, b = colliderB.bounds;
			Vector2 pointA = Vector3.Min(Vector3.Max(Vector3.Min(Vector3.Max(a.center, b.min), b.max), a.min), a.max);
			Vector2 pointB = Vector3.Min(Vector3.Max(pointA, b.min), b.max);
			float gapX = Mathf.Max(a.min.x - b.max.x, b.min.x - a.max.x), gapY = Mathf.Max(a.min.y - b.max.y, b.min.y - a.max.y);
			float distance = gapX < 0 && gapY < 0 ? Mathf.Max(gapX, gapY) : new Vector2(Mathf.Max(gapX, 0), Mathf.Max(gapY, 0)).magnitude;
			return new ColliderDistance2D { pointA = pointA, pointB = pointB, distance = distance, isValid = true, normal = (pointB - pointA).normalized };
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public abstract Bounds bounds { get; }
		internal abstract bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -size.x : size.x, (i & 2) == 0 ? -size.y : size.y, (i & 4) == 0 ? -size.z : size.z) * 0.5f));
				return b;
			}
		}

		/// <summary>
		/// Casts against the world-axis bounds, so a rotated box is hit as its enclosing box,
		/// unlike Unity.
		/// </summary>
		internal override bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal) =>
			Physics.Slab(origin, direction, bounds.min, bounds.max, out distance, out normal);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		Vector3 WorldCenter => transform.TransformPoint(center);
		float WorldRadius => (transform.TransformPoint(center + Vector3.right * radius) - WorldCenter).magnitude;
		public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2 * WorldRadius));

		internal override bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter, m = origin - c;
			float r = WorldRadius, b = Vector3.Dot(m, direction), q = Vector3.Dot(m, m) - r * r, disc = b * b - q;
			distance = 0;
			normal = Vector3.zero;
			if ((q > 0 && b > 0) || disc < 0) return false;
			distance = Mathf.Max(-b - Mathf.Sqrt(disc), 0);
			normal = (origin + direction * distance - c).normalized;
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>
		/// An origin inside a collider gives a hit at distance zero here, whereas Unity's Raycast
		/// does not detect colliders that contain the origin.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5)
		{
			hitInfo = default;
			direction = direction.normalized;
			bool found = false;
			foreach (var collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				if (collider.Cast(origin, direction, out float d, out Vector3 n) && d <= maxDistance && (!found || d < hitInfo.distance))
				{
					hitInfo = new RaycastHit { collider = collider, distance = d, normal = n, point = origin + direction * d };
					found = true;
				}
			}
			return found;
		}

		internal static bool Slab(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
		{
			float tMin = 0, tMax = float.PositiveInfinity;
			normal = Vector3.zero;
			distance = 0;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis], d = direction[axis], lo = min[axis], hi = max[axis];
				if (Math.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d, sign = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1; }
				if (t1 > tMin) { tMin = t1; normal = Vector3.zero; normal[axis] = sign; }
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			distance = tMin;
			return true;
		}
	}
}

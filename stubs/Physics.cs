// Stand-in for the Unity engine's 2D physics: no solver and no collision response. Bodies integrate
// AddForce and velocity; colliders answer overlap queries and circle sweeps with plain geometry;
// contact messages come from overlapping bounds between colliders of different bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	public class Rigidbody2D : Component
	{
		public float mass = 1;
		public Vector2 velocity;
		public RigidbodyConstraints2D constraints;
		Vector2 force;

		public void AddForce(Vector2 force) => this.force += force;

		internal void integrate(float dt)
		{
			velocity += force / mass * dt;
			force = new Vector2();
			if (constraints.HasFlag(RigidbodyConstraints2D.FreezePositionX))
				velocity.x = 0;
			if (constraints.HasFlag(RigidbodyConstraints2D.FreezePositionY))
				velocity.y = 0;
			transform.position = (Vector2)transform.position + velocity * dt;
		}
	}

	public struct RaycastHit2D
	{
		public Vector2 centroid, point, normal;
		public float distance;
		public Collider2D collider;
		public Transform transform => collider?.transform;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Transform transform => collider.transform;
	}

	public abstract class Collider2D : Component
	{
		public Vector2 offset;
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body)
						return body;
				return null;
			}
		}

		internal Vector2 center => transform.TransformPoint(offset);
		/// <summary>The nearest point of the outline to p, in world space.</summary>
		internal abstract Vector2 closest(Vector2 p, out bool inside);
		internal float distance(Vector2 p)
		{
			Vector2 c = closest(p, out bool inside);
			return inside ? 0 : (p - c).magnitude;
		}

		public abstract Bounds bounds { get; }
		protected Bounds around(Vector2 half) => new Bounds { min = center - half, max = center + half };
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		public override Bounds bounds => around(new Vector2(radius, radius));
		internal override Vector2 closest(Vector2 p, out bool inside)
		{
			Vector2 d = p - center;
			inside = d.magnitude <= radius;
			return center + (d.magnitude > 1e-6f ? d.normalized : new Vector2(1, 0)) * radius;
		}

		/// <summary>
		/// Sweeps this circle; each hit's centroid is where the body origin stands at contact.
		/// </summary>
		public int Cast(Vector2 direction, RaycastHit2D[] results, float distance, bool ignoreSiblingColliders)
		{
			Rigidbody2D body = attachedRigidbody;
			Vector2 shift = center - (Vector2)transform.position;
			List<RaycastHit2D> hits = Physics2D.sweep(center, radius, direction, distance,
				c => c == this || (ignoreSiblingColliders && (c.gameObject == gameObject || (body != null && c.attachedRigidbody == body))));
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++)
			{
				results[i] = hits[i];
				results[i].centroid -= shift;
			}
			return n;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		public override Bounds bounds => around(size / 2);
		internal override Vector2 closest(Vector2 p, out bool inside)
		{
			Vector2 q = p - center, h = size / 2;
			inside = Math.Abs(q.x) <= h.x && Math.Abs(q.y) <= h.y;
			if (!inside)
				return center + new Vector2(Math.Clamp(q.x, -h.x, h.x), Math.Clamp(q.y, -h.y, h.y));
			// Inside: the nearest edge.
			return h.x - Math.Abs(q.x) < h.y - Math.Abs(q.y)
				? center + new Vector2(Math.Sign(q.x) * h.x, q.y)
				: center + new Vector2(q.x, Math.Sign(q.y) * h.y);
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		Vector2[] path = new Vector2[0];

		public void SetPath(int index, Vector2[] points) => path = (Vector2[])points.Clone();

		Vector2[] world => path.Select(p => center + p).ToArray();
		public override Bounds bounds
		{
			get
			{
				Vector2[] w = path.Length > 0 ? world : new[] { center };
				return new Bounds { min = new Vector2(w.Min(p => p.x), w.Min(p => p.y)), max = new Vector2(w.Max(p => p.x), w.Max(p => p.y)) };
			}
		}

		internal override Vector2 closest(Vector2 p, out bool inside)
		{
			Vector2[] w = world;
			Vector2 best = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
			inside = false;
			for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
			{
				if ((w[i].y > p.y) != (w[j].y > p.y) && p.x < (w[j].x - w[i].x) * (p.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
					inside = !inside;
				Vector2 e = w[j] - w[i];
				float t = e.sqrMagnitude > 0 ? Math.Clamp(Vector2.Dot(p - w[i], e) / e.sqrMagnitude, 0, 1) : 0;
				Vector2 c = w[i] + e * t;
				if ((p - c).sqrMagnitude < (p - best).sqrMagnitude)
					best = c;
			}
			return best;
		}
	}

	public static class Physics2D
	{
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static List<Collider2D> colliders() => GameObject.active<Collider2D>().ToList();

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => colliders().Where(c => c.distance(point) < radius).ToArray();
		public static Collider2D[] OverlapPointAll(Vector2 point) => colliders().Where(c => c.distance(point) <= 0).ToArray();
		/// <summary>Each hit's centroid is the circle's centre at contact.</summary>
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance) => sweep(origin, radius, direction, distance, c => false).ToArray();

		/// <summary>
		/// Moves a circle from start along direction in quarter-radius steps, then halves the last
		/// step down to the contact; one hit a collider, nearest first.
		/// </summary>
		internal static List<RaycastHit2D> sweep(Vector2 start, float radius, Vector2 direction, float distance, Func<Collider2D, bool> skip)
		{
			Vector2 dir = direction.normalized;
			float step = Math.Max(radius / 4, 0.01f);
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in colliders().Where(c => !skip(c)))
			{
				float t = -1;
				if (c.distance(start) < radius)
					t = 0;
				for (float s = 0; t < 0 && s < distance;)
				{
					float next = Math.Min(s + step, distance);
					if (c.distance(start + dir * next) < radius)
					{
						float lo = s, hi = next;
						for (int i = 0; i < 24; i++)
						{
							float mid = (lo + hi) / 2;
							if (c.distance(start + dir * mid) < radius) hi = mid; else lo = mid;
						}
						t = lo;
					}
					s = next;
				}
				if (t < 0)
					continue;
				Vector2 at = start + dir * t, point = c.closest(at, out bool inside);
				hits.Add(new RaycastHit2D { collider = c, centroid = at, point = point, distance = t, normal = (inside ? point - at : at - point).normalized });
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		static bool overlap(Bounds a, Bounds b) => a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

		/// <summary>
		/// Moves the bodies, then sends enter, stay and exit messages for each pair of colliders on
		/// different bodies, at least one of them a body, whose bounds overlap.
		/// </summary>
		internal static void simulate(float dt)
		{
			List<Collider2D> all = colliders();
			GameObject.active<Rigidbody2D>().ToList().ForEach(b => b.integrate(dt));
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Rigidbody2D a = all[i].attachedRigidbody, b = all[j].attachedRigidbody;
					if ((a != null || b != null) && (a == null || a != b) && overlap(all[i].bounds, all[j].bounds))
						now.Add((all[i], all[j]));
				}
			foreach ((Collider2D a, Collider2D b) in now)
			{
				bool trigger = a.isTrigger || b.isTrigger, entered = !touching.Contains((a, b));
				if (trigger || entered)
					contact(a, b, trigger ? (entered ? "OnTriggerEnter2D" : "OnTriggerStay2D") : "OnCollisionEnter2D");
			}
			foreach ((Collider2D a, Collider2D b) in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2))
				contact(a, b, a.isTrigger || b.isTrigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
			touching = now;
		}

		static void contact(Collider2D a, Collider2D b, string message)
		{
			bool trigger = message.Contains("Trigger");
			a.GetComponents<MonoBehaviour>().ToList().ForEach(m => m.send(message, trigger ? b : new Collision2D { collider = b }));
			b.GetComponents<MonoBehaviour>().ToList().ForEach(m => m.send(message, trigger ? a : new Collision2D { collider = a }));
		}
	}
}

// Stand-in for Unity's Physics2D: the queries the game calls, computed geometrically against the enabled
// colliders of the scene, and the trigger messages sent after each fixed step. Nothing is moved by physics.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		// Enabled colliders on active scene objects, in the order they came alive.
		internal static readonly List<Collider2D> live = new List<Collider2D>();

		static Physics2D()
		{
			Host.Resetting += () => { live.Clear(); Triggers.Clear(); };
		}

		static IEnumerable<Collider2D> Candidates(int layerMask)
		{
			foreach (Collider2D c in live.ToArray())
			{
				if (c.isDestroyed || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				yield return c;
			}
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Candidates(layerMask))
				if (Geometry.CircleOverlaps(point, radius, c)) found.Add(c);
			return found.ToArray();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, 0f, direction, distance, layerMask);
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return Linecast(start, end, DefaultRaycastLayers); }

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			Vector2 d = end - start;
			return Cast(start, 0f, d, d.magnitude, layerMask);
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction) { return CircleCast(origin, radius, direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance) { return CircleCast(origin, radius, direction, distance, DefaultRaycastLayers); }

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, radius, direction, distance, layerMask);
		}

		// The closest hit of a circle (radius 0: a ray) moved from origin along direction. Distance is
		// the centre's travel; a shape already overlapped at the start is hit at distance 0 with the
		// normal facing back along the direction.
		static RaycastHit2D Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestT = float.PositiveInfinity;
			Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
			foreach (Collider2D c in Candidates(layerMask))
			{
				float t;
				Vector2 normal, point;
				if (!Geometry.Sweep(origin, radius, dir, distance, c, out t, out normal, out point) || t >= bestT) continue;
				bestT = t;
				best.collider = c;
				best.distance = t;
				best.normal = normal;
				best.point = point;
				best.fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance;
			}
			return best;
		}
	}
}

namespace UnityEngine.StandIn
{
	internal static class Geometry
	{
		internal static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		// The corners (counter-clockwise) of a box of `size` at `offset` in t's space, in world space.
		internal static Vector2[] Box(Transform t, Vector2 offset, Vector2 size)
		{
			Vector2 h = size * 0.5f;
			Vector2 o = offset;
			Vector2[] corners =
			{
				t.TransformPoint(new Vector3(o.x - h.x, o.y - h.y, 0f)),
				t.TransformPoint(new Vector3(o.x + h.x, o.y - h.y, 0f)),
				t.TransformPoint(new Vector3(o.x + h.x, o.y + h.y, 0f)),
				t.TransformPoint(new Vector3(o.x - h.x, o.y + h.y, 0f)),
			};
			// A mirrored transform (negative scale) turns the winding around.
			if (Cross(corners[1] - corners[0], corners[2] - corners[1]) < 0f) Array.Reverse(corners);
			return corners;
		}

		static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float len = e.sqrMagnitude;
			float s = len == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, e) / len);
			return a + e * s;
		}

		static bool Inside(Vector2 p, Vector2[] poly)
		{
			for (int i = 0; i < poly.Length; i++)
				if (Cross(poly[(i + 1) % poly.Length] - poly[i], p - poly[i]) < 0f) return false;
			return true;
		}

		static Vector2 ClosestOnPolygon(Vector2 p, Vector2[] poly)
		{
			Vector2 best = poly[0];
			float bestD = float.PositiveInfinity;
			for (int i = 0; i < poly.Length; i++)
			{
				Vector2 q = ClosestOnSegment(p, poly[i], poly[(i + 1) % poly.Length]);
				float d = (q - p).sqrMagnitude;
				if (d < bestD) { bestD = d; best = q; }
			}
			return best;
		}

		internal static bool CircleOverlaps(Vector2 center, float radius, Collider2D c)
		{
			Vector2 cc;
			float cr;
			Vector2[] poly;
			if (c.WorldCircle(out cc, out cr)) return (cc - center).sqrMagnitude <= (cr + radius) * (cr + radius);
			if (!c.WorldPolygon(out poly)) return false;
			return CircleOverlapsPolygon(center, radius, poly);
		}

		static bool CircleOverlapsPolygon(Vector2 center, float radius, Vector2[] poly)
		{
			return Inside(center, poly) || (ClosestOnPolygon(center, poly) - center).sqrMagnitude <= radius * radius;
		}

		static bool Separated(Vector2[] a, Vector2[] b)
		{
			for (int i = 0; i < a.Length; i++)
			{
				Vector2 e = a[(i + 1) % a.Length] - a[i];
				Vector2 n = new Vector2(e.y, -e.x);
				float max = float.NegativeInfinity;
				foreach (Vector2 p in a) max = Mathf.Max(max, Vector2.Dot(n, p));
				float min = float.PositiveInfinity;
				foreach (Vector2 p in b) min = Mathf.Min(min, Vector2.Dot(n, p));
				if (min > max) return true;
			}
			return false;
		}

		internal static bool Overlaps(Collider2D a, Collider2D b)
		{
			Vector2 c;
			float r;
			if (a.WorldCircle(out c, out r)) return CircleOverlaps(c, r, b);
			Vector2[] pa;
			return a.WorldPolygon(out pa) && Overlaps(pa, b);
		}

		// A convex polygon (counter-clockwise) against a collider.
		internal static bool Overlaps(Vector2[] pa, Collider2D b)
		{
			Vector2 c;
			float r;
			if (b.WorldCircle(out c, out r)) return CircleOverlapsPolygon(c, r, pa);
			Vector2[] pb;
			return b.WorldPolygon(out pb) && !Separated(pa, pb) && !Separated(pb, pa);
		}

		// Earliest t in [0, maxT] at which a circle of `radius` at o + d * t touches the collider.
		internal static bool Sweep(Vector2 o, float radius, Vector2 d, float maxT, Collider2D c, out float t, out Vector2 normal, out Vector2 point)
		{
			t = 0f;
			normal = -d;
			point = o;
			Vector2 cc;
			float cr;
			Vector2[] poly;
			if (c.WorldCircle(out cc, out cr))
			{
				if ((o - cc).sqrMagnitude <= (cr + radius) * (cr + radius))
				{
					point = cc + (o - cc).normalized * cr;
					return true;
				}
				if (!RayCircle(o, d, cc, cr + radius, out t) || t > maxT) return false;
				normal = (o + d * t - cc).normalized;
				point = cc + normal * cr;
				return true;
			}
			if (!c.WorldPolygon(out poly)) return false;
			if (Inside(o, poly) || (radius > 0f && (ClosestOnPolygon(o, poly) - o).sqrMagnitude <= radius * radius))
			{
				point = Inside(o, poly) ? o : ClosestOnPolygon(o, poly);
				return true;
			}
			bool hit = false;
			t = float.PositiveInfinity;
			for (int i = 0; i < poly.Length; i++)
			{
				Vector2 a = poly[i], b = poly[(i + 1) % poly.Length];
				Vector2 e = b - a;
				Vector2 n = new Vector2(e.y, -e.x).normalized;
				float denom = Vector2.Dot(d, n);
				if (denom < 0f)
				{
					Vector2 sa = a + n * radius;
					float te = Vector2.Dot(sa - o, n) / denom;
					float s = Vector2.Dot(o + d * te - sa, e) / e.sqrMagnitude;
					if (te >= 0f && te < t && s >= 0f && s <= 1f)
					{
						t = te;
						normal = n;
						point = o + d * te - n * radius;
						hit = true;
					}
				}
				float tv;
				if (radius > 0f && RayCircle(o, d, a, radius, out tv) && tv < t)
				{
					t = tv;
					normal = (o + d * tv - a).normalized;
					point = a;
					hit = true;
				}
			}
			return hit && t <= maxT;
		}

		static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
		{
			t = 0f;
			Vector2 m = o - c;
			float b = Vector2.Dot(m, d);
			float cc = m.sqrMagnitude - r * r;
			float disc = b * b - cc;
			if (d.sqrMagnitude == 0f || disc < 0f) return false;
			t = -b - Mathf.Sqrt(disc);
			return t >= 0f;
		}
	}

	// Trigger contacts between fixed steps: enter when a pair starts to overlap, stay, exit when it stops
	// or one side stops taking part.
	internal static class Triggers
	{
		static Dictionary<long, KeyValuePair<Collider2D, Collider2D>> contacts = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();

		internal static void Clear() { contacts.Clear(); }

		static void Send(Collider2D to, Collider2D other, string message)
		{
			if (to.isDestroyed || to.gameObject == null) return;
			foreach (Component c in to.gameObject.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.isDestroyed && mb.awoken) Messages.Call(mb, message, other);
			}
		}

		internal static void Step()
		{
			Collider2D[] all = Physics2D.live.ToArray();
			Dictionary<long, KeyValuePair<Collider2D, Collider2D>> now = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider2D a = all[i], b = all[j];
					// A pair is formed whether or not either collider has a Rigidbody2D, whereas
					// Unity sends trigger messages only when at least one of the two has a
					// Rigidbody2D attached.
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject) continue;
					if (!Geometry.Overlaps(a, b)) continue;
					int ia = a.GetInstanceID(), ib = b.GetInstanceID();
					long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
					now[key] = new KeyValuePair<Collider2D, Collider2D>(a, b);
				}
			Dictionary<long, KeyValuePair<Collider2D, Collider2D>> before = contacts;
			contacts = now;
			foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> kv in before)
				if (!now.ContainsKey(kv.Key))
				{
					Send(kv.Value.Key, kv.Value.Value, "OnTriggerExit2D");
					Send(kv.Value.Value, kv.Value.Key, "OnTriggerExit2D");
				}
			foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> kv in now)
			{
				string message = before.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
				Send(kv.Value.Key, kv.Value.Value, message);
				Send(kv.Value.Value, kv.Value.Key, message);
			}
		}
	}

	internal static partial class Engine
	{
		static partial void PhysicsStep() { Triggers.Step(); }
	}
}

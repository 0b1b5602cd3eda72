// Stand-in for Unity's 2D colliders: world-space shapes (boxes as oriented quads, circles) for the queries
// and trigger messages of the Physics2D stand-in. Edge and polygon colliders have no shape here.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only part of Unity's Collider2D: attachedRigidbody, OverlapPoint, IsTouching, Cast, Raycast
	/// and Distance are absent.
	/// </summary>
	public class Collider2D : Behaviour
	{
		[SerializeField] bool m_IsTrigger;
		[SerializeField] Vector2 m_Offset;

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		public Vector2 offset
		{
			get { return m_Offset; }
			set { m_Offset = value; }
		}

		public Bounds bounds
		{
			get
			{
				Vector2 min, max;
				if (!WorldBounds(out min, out max)) return new Bounds((Vector2)transform.position, Vector3.zero);
				Bounds b = new Bounds();
				b.SetMinMax(new Vector3(min.x, min.y, transform.position.z), new Vector3(max.x, max.y, transform.position.z));
				return b;
			}
		}

		internal override void OnEngineEnable() { Physics2D.live.Add(this); }
		internal override void OnEngineDisable() { Physics2D.live.Remove(this); }

		// The shape in world space: a convex polygon (counter-clockwise) or a circle. False: no shape.
		internal virtual bool WorldPolygon(out Vector2[] corners) { corners = null; return false; }
		internal virtual bool WorldCircle(out Vector2 center, out float radius) { center = Vector2.zero; radius = 0f; return false; }

		internal bool WorldBounds(out Vector2 min, out Vector2 max)
		{
			Vector2[] poly;
			Vector2 c;
			float r;
			if (WorldCircle(out c, out r))
			{
				min = c - new Vector2(r, r);
				max = c + new Vector2(r, r);
				return true;
			}
			if (WorldPolygon(out poly))
			{
				min = max = poly[0];
				foreach (Vector2 p in poly)
				{
					min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
					max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
				}
				return true;
			}
			min = max = Vector2.zero;
			return false;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override bool WorldPolygon(out Vector2[] corners)
		{
			corners = StandIn.Geometry.Box(transform, offset, m_Size);
			return true;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal override bool WorldCircle(out Vector2 center, out float r)
		{
			Vector3 s = transform.lossyScale;
			center = transform.TransformPoint(offset);
			r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			return true;
		}
	}

	public class EdgeCollider2D : Collider2D { }

	public class PolygonCollider2D : Collider2D { }

	/// <summary>
	/// Unlike Unity's RaycastHit2D, this one has no centroid or rigidbody.
	/// </summary>
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}
}

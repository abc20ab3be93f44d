// Stand-in for Unity's 2D physics as far as hit tests go: colliders have world bounds (box, circle,
// polygon) and Physics2D answers which enabled colliders lie under a point.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		/// <summary>True when the world point lies inside the collider.</summary>
		public virtual bool OverlapPoint(Vector2 p) { return bounds.Contains(new Vector3(p.x, p.y, bounds.center.z)); }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal Vector2 ToLocal(Vector2 p) { return transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z)); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 center;
		public Vector2 offset { get { return center; } set { center = value; } }
		public override bool OverlapPoint(Vector2 p)
		{
			Vector2 l = ToLocal(p) - center;
			return Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2;
		}
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public Vector2 center;
		public Vector2 offset { get { return center; } set { center = value; } }
		public override bool OverlapPoint(Vector2 p) { return (ToLocal(p) - center).magnitude <= radius; }
		public override Bounds bounds
		{
			// Scales by x alone, while Unity scales a circle collider by the larger of the x and y
			// scales.
			get { float r = radius * Math.Abs(transform.lossyScale.x); return new Bounds(transform.TransformPoint(center), new Vector3(2 * r, 2 * r, 0)); }
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		public override bool OverlapPoint(Vector2 p)
		{
			Vector2 l = ToLocal(p);
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
				if ((points[i].y > l.y) != (points[j].y > l.y) &&
					l.x < (points[j].x - points[i].x) * (l.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
					inside = !inside;
			return inside;
		}
		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(points[0]), Vector3.zero);
				foreach (Vector2 v in points) b.Encapsulate(new Bounds(transform.TransformPoint(v), Vector3.zero));
				return b;
			}
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		static bool Live(Collider2D c, int mask)
		{
			return c.enabled && c.gameObject.activeInHierarchy && (mask & (1 << c.gameObject.layer)) != 0;
		}
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> hits = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (Live(c, layerMask) && c.OverlapPoint(point)) hits.Add(c);
			return hits.ToArray();
		}
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] a = OverlapPointAll(point, layerMask);
			return a.Length > 0 ? a[0] : null;
		}
		/// <summary>Hits along a ray looking into the screen: the colliders under its origin.</summary>
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			// Only the ray's origin is tested as a point and its direction is ignored, unlike
			// Unity, which traces the ray through 3D space. Each hit's point is that origin rather
			// than where the ray meets the collider.
			List<RaycastHit2D> r = new List<RaycastHit2D>();
			foreach (Collider2D c in OverlapPointAll(ray.origin, layerMask))
				if (c.transform.position.z - ray.origin.z <= distance) r.Add(new RaycastHit2D { collider = c, point = ray.origin });
			r.Sort((a, b) => a.collider.transform.position.z.CompareTo(b.collider.transform.position.z));
			return r.ToArray();
		}
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] a = GetRayIntersectionAll(ray, distance, layerMask);
			return a.Length > 0 ? a[0] : new RaycastHit2D();
		}
	}
}

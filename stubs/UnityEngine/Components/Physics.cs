// Stand-in for the Unity engine (UnityEngine): 3D and 2D colliders, Physics and Physics2D queries
// and their hit records. No body moves; the queries are real geometric tests against the enabled
// colliders of active objects: a BoxCollider is the axis-aligned box at the transform's position
// plus center, its size times the lossy scale; a BoxCollider2D the rectangle at position plus
// offset, size times the lossy scale; a CircleCollider2D the circle of radius times the larger
// scale. Rotation is not applied. Results come nearest first.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Physics and Physics2D gather every live collider through FindObjectsOfType and filter by
	/// layer mask, trigger setting and, in 2D, depth; they then ask each collider's own Intersect,
	/// RayEnter or Contains, with RayBox shared by the 3D box, the 2D box and the base collider.
	/// </summary>
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public struct RaycastHit
	{
		internal Collider _collider;
		public Collider collider => _collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Transform transform => _collider != null ? _collider.transform : null;
		/// <summary>
		/// This is always null here; Unity returns the Rigidbody attached to the hit collider.
		/// </summary>
		public Rigidbody rigidbody => null;
		public Vector2 textureCoord => new Vector2(0f, 0f);
		public int triangleIndex => -1;
	}

	public class Rigidbody : Component
	{
		public Rigidbody() { }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }
	}

	public class Collider : Component
	{
		bool _enabled = true;
		public bool enabled { get => _enabled; set => _enabled = value; }
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; } = 0.01f;
		public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		internal bool Live => _enabled && gameObject != null && gameObject.activeInHierarchy;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			if (!Live || !Intersect(ray, out float d, out Vector3 n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { _collider = this, distance = d, point = ray.origin + ray.direction * d, normal = n };
			return true;
		}

		public Vector3 ClosestPoint(Vector3 position)
		{
			var b = bounds; Vector3 mn = b.min, mx = b.max;
			return new Vector3(Math.Clamp(position.x, mn.x, mx.x), Math.Clamp(position.y, mn.y, mx.y), Math.Clamp(position.z, mn.z, mx.z));
		}

		// Slab test of the ray against the world box (a flat box still counts when the ray crosses its plane).
		internal virtual bool Intersect(Ray ray, out float dist, out Vector3 normal)
		{
			var b = bounds;
			return Physics.RayBox(ray, b.min, b.max, out dist, out normal);
		}
	}

	public class BoxCollider : Collider
	{
		public BoxCollider() { }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
		public override Bounds bounds
		{
			get
			{
				var t = transform; Vector3 s = t.lossyScale, p = t.position, c = center, z = size;
				return new Bounds(new Vector3(p.x + c.x * s.x, p.y + c.y * s.y, p.z + c.z * s.z),
					new Vector3(Math.Abs(z.x * s.x), Math.Abs(z.y * s.y), Math.Abs(z.z * s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public SphereCollider() { }
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		Vector3 WorldCenter { get { var t = transform; Vector3 s = t.lossyScale, p = t.position, c = center; return new Vector3(p.x + c.x * s.x, p.y + c.y * s.y, p.z + c.z * s.z); } }
		public override Bounds bounds { get { float r = WorldRadius * 2f; return new Bounds(WorldCenter, new Vector3(r, r, r)); } }

		internal override bool Intersect(Ray ray, out float dist, out Vector3 normal)
		{
			dist = 0f; normal = default;
			Vector3 oc = ray.origin - WorldCenter, d = ray.direction;
			float r = WorldRadius, b = oc.x * d.x + oc.y * d.y + oc.z * d.z, c = oc.x * oc.x + oc.y * oc.y + oc.z * oc.z - r * r;
			float disc = b * b - c;
			if (disc < 0f) return false;
			float sq = (float)Math.Sqrt(disc), t = -b - sq;
			if (t < 0f) t = c <= 0f ? 0f : -b + sq;
			if (t < 0f) return false;
			dist = t;
			var hp = ray.origin + d * t - WorldCenter;
			normal = r > 0f ? hp * (1f / r) : default;
			return true;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static bool queriesHitTriggers { get; set; } = true;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		internal static bool LayerIn(GameObject go, int mask) => ((1 << (go.layer & 31)) & mask) != 0;

		internal static bool RayBox(Ray ray, Vector3 mn, Vector3 mx, out float dist, out Vector3 normal)
		{
			dist = 0f; normal = default;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axisHit = -1; float sign = 0f;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { mn.x, mn.y, mn.z }, hi = { mx.x, mx.y, mx.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				float s = -Math.Sign(d[i]);
				if (t1 > t2) { var tt = t1; t1 = t2; t2 = tt; }
				if (t1 > tmin) { tmin = t1; axisHit = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmax < 0f) return false;
			// An origin inside the box yields a hit at distance 0 with a zero normal, and
			// SphereCollider does the same; Unity's 3D raycasts do not report a collider that the
			// ray starts inside.
			dist = tmin > 0f ? tmin : 0f;
			if (axisHit >= 0 && tmin > 0f) normal = axisHit == 0 ? new Vector3(sign, 0f, 0f) : axisHit == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
			return true;
		}

		static bool HitsTriggers(QueryTriggerInteraction q) => q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			var hits = new List<RaycastHit>();
			bool triggers = HitsTriggers(queryTriggerInteraction);
			foreach (var c in Object.FindObjectsOfType<Collider>())
			{
				if (c == null || !c.Live || !LayerIn(c.gameObject, layerMask) || (c.isTrigger && !triggers)) continue;
				if (c.Raycast(ray, out var h, maxDistance)) hits.Add(h);
			}
			// Unity's RaycastAll returns hits in no set order, whereas this sort puts them in
			// increasing distance, and Raycast and RaycastNonAlloc rely on that order to pick the
			// first.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			var all = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
			hitInfo = all.Length > 0 ? all[0] : default;
			return all.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction).Length > 0;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
			Raycast(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);

		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			var all = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
			int n = Math.Min(all.Length, results.Length);
			Array.Copy(all, results, n);
			return n;
		}
	}

	public struct RaycastHit2D
	{
		internal Collider2D _collider;
		public Collider2D collider => _collider;
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 centroid { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Transform transform => _collider != null ? _collider.transform : null;
		public Rigidbody2D rigidbody => _collider != null ? _collider.attachedRigidbody : null;
		public static implicit operator bool(RaycastHit2D hit) => hit._collider != null;
	}

	public class Rigidbody2D : Component
	{
		public Rigidbody2D() { }
		public bool isKinematic { get; set; }
		public float gravityScale { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public bool simulated { get; set; } = true;
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		public bool isTrigger { get; set; }
		public float density { get; set; } = 1f;
		public bool usedByEffector { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		public virtual Bounds bounds => new Bounds(WorldCenter, Vector3.zero);

		internal Vector3 WorldCenter { get { var t = transform; Vector3 s = t.lossyScale, p = t.position; var o = offset; return new Vector3(p.x + o.x * s.x, p.y + o.y * s.y, p.z); } }
		internal bool Live => isActiveAndEnabled;

		public bool OverlapPoint(Vector2 point) => Live && Contains(point);
		/// <summary>
		/// This is always false here; Unity reports whether the collider is touching any collider
		/// on the given layers.
		/// </summary>
		public bool IsTouchingLayers(int layerMask = -1) => false;

		internal virtual bool Contains(Vector2 p) => false;

		// Entry distance along a 2D ray (0 when the origin is inside), or false.
		internal virtual bool RayEnter(Vector2 o, Vector2 d, out float t, out Vector2 normal) { t = 0f; normal = default; return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public BoxCollider2D() { }
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
		public float edgeRadius { get; set; }
		public bool autoTiling { get; set; }

		/// <summary>
		/// edgeRadius is ignored here; in Unity it rounds the corners and widens the box by that
		/// radius on every side.
		/// </summary>
		public override Bounds bounds
		{
			get { var s = transform.lossyScale; var z = size; return new Bounds(WorldCenter, new Vector3(Math.Abs(z.x * s.x), Math.Abs(z.y * s.y), 0f)); }
		}

		internal override bool Contains(Vector2 p)
		{
			var b = bounds; Vector3 mn = b.min, mx = b.max;
			return p.x >= mn.x && p.x <= mx.x && p.y >= mn.y && p.y <= mx.y;
		}

		internal override bool RayEnter(Vector2 o, Vector2 d, out float t, out Vector2 normal)
		{
			var b = bounds; Vector3 mn = b.min, mx = b.max;
			bool hit = Physics.RayBox(new Ray(new Vector3(o.x, o.y, 0f), new Vector3(d.x, d.y, 0f)), new Vector3(mn.x, mn.y, -1f), new Vector3(mx.x, mx.y, 1f), out t, out var n);
			normal = new Vector2(n.x, n.y);
			return hit;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public CircleCollider2D() { }
		public float radius { get; set; } = 0.5f;

		internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		public override Bounds bounds { get { float r = WorldRadius * 2f; return new Bounds(WorldCenter, new Vector3(r, r, 0f)); } }

		internal override bool Contains(Vector2 p)
		{
			var c = WorldCenter; float dx = p.x - c.x, dy = p.y - c.y, r = WorldRadius;
			return dx * dx + dy * dy <= r * r;
		}

		internal override bool RayEnter(Vector2 o, Vector2 d, out float t, out Vector2 normal)
		{
			t = 0f; normal = default;
			var c = WorldCenter; float r = WorldRadius, ox = o.x - c.x, oy = o.y - c.y;
			float cc = ox * ox + oy * oy - r * r;
			if (cc <= 0f) return true;
			float b = ox * d.x + oy * d.y, disc = b * b - cc;
			if (b > 0f || disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			float hx = ox + d.x * t, hy = oy + d.y * t;
			normal = r > 0f ? new Vector2(hx / r, hy / r) : default;
			return true;
		}
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		static List<Collider2D> Candidates(int layerMask, float minDepth, float maxDepth)
		{
			var l = new List<Collider2D>();
			foreach (var c in Object.FindObjectsOfType<Collider2D>())
			{
				if (c == null || !c.Live || !Physics.LayerIn(c.gameObject, layerMask) || (c.isTrigger && !queriesHitTriggers)) continue;
				float z = c.transform.position.z;
				if (z < minDepth || z > maxDepth) continue;
				l.Add(c);
			}
			return l;
		}

		// Colliders at the same place come nearest to a camera looking along +z first.
		static int ByZ(Collider2D a, Collider2D b) => a.transform.position.z.CompareTo(b.transform.position.z);

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
			float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var hits = new List<(RaycastHit2D hit, float z)>();
			var dir = direction.normalized;
			bool point = dir.x == 0f && dir.y == 0f;
			foreach (var c in Candidates(layerMask, minDepth, maxDepth))
			{
				if (point)
				{
					if (c.Contains(origin)) hits.Add((new RaycastHit2D { _collider = c, point = origin, centroid = origin, distance = 0f, fraction = 0f }, c.transform.position.z));
					continue;
				}
				if (!c.RayEnter(origin, dir, out float t, out var n) || t > distance) continue;
				if (t == 0f && !queriesStartInColliders) continue;
				var p = new Vector2(origin.x + dir.x * t, origin.y + dir.y * t);
				float frac = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance;
				hits.Add((new RaycastHit2D { _collider = c, point = p, centroid = p, normal = t == 0f ? new Vector2(-dir.x, -dir.y) : n, distance = t, fraction = frac }, c.transform.position.z));
			}
			hits.Sort((a, b) => a.hit.distance != b.hit.distance ? a.hit.distance.CompareTo(b.hit.distance) : a.z.CompareTo(b.z));
			var r = new RaycastHit2D[hits.Count];
			for (int i = 0; i < r.Length; i++) r[i] = hits[i].hit;
			return r;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
			float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var all = RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth);
			return all.Length > 0 ? all[0] : default;
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var all = RaycastAll(origin, direction, distance, layerMask);
			int n = Math.Min(all.Length, results.Length);
			Array.Copy(all, results, n);
			return n;
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Raycast(start, end - start, (end - start).magnitude, layerMask);

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var l = new List<Collider2D>();
			foreach (var c in Candidates(layerMask, minDepth, maxDepth)) if (c.Contains(point)) l.Add(c);
			l.Sort(ByZ);
			return l.ToArray();
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var a = OverlapPointAll(point, layerMask, minDepth, maxDepth);
			return a.Length > 0 ? a[0] : null;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			var l = new List<Collider2D>();
			foreach (var c in Candidates(layerMask, float.NegativeInfinity, float.PositiveInfinity))
			{
				var b = c.bounds; Vector3 mn = b.min, mx = b.max;
				float nx = Math.Clamp(point.x, mn.x, mx.x), ny = Math.Clamp(point.y, mn.y, mx.y), dx = point.x - nx, dy = point.y - ny;
				if (c is CircleCollider2D cc) { var w = cc.WorldCenter; dx = point.x - w.x; dy = point.y - w.y; float rr = radius + cc.WorldRadius; if (dx * dx + dy * dy <= rr * rr) l.Add(c); }
				else if (dx * dx + dy * dy <= radius * radius) l.Add(c);
			}
			l.Sort(ByZ);
			return l.ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			var a = OverlapCircleAll(point, radius, layerMask);
			return a.Length > 0 ? a[0] : null;
		}

		// A 3D ray against the 2D colliders, each lying in the plane z = its transform's z.
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			foreach (var c in Candidates(layerMask, float.NegativeInfinity, float.PositiveInfinity))
			{
				float z = c.transform.position.z, dz = ray.direction.z, t;
				if (Math.Abs(dz) < 1e-8f) { if (Math.Abs(ray.origin.z - z) > 1e-5f) continue; t = 0f; }
				else t = (z - ray.origin.z) / dz;
				if (t < 0f || t > distance) continue;
				var p3 = ray.origin + ray.direction * t;
				var p = new Vector2(p3.x, p3.y);
				if (!c.Contains(p)) continue;
				hits.Add(new RaycastHit2D { _collider = c, point = p, centroid = p, distance = t, fraction = float.IsInfinity(distance) ? 0f : t / distance, normal = new Vector2(0f, 0f) });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var a = GetRayIntersectionAll(ray, distance, layerMask);
			return a.Length > 0 ? a[0] : default;
		}
	}
}

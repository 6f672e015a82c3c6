// Stands in for the Unity engine: the world shapes of the plain physics (a box, or a capsule/sphere).
namespace UnityEngine
{
	internal struct Shape
	{
		public bool isBox;
		public Vector3 a, b; // box: min and max corners; capsule: the two ends of its segment
		public float radius;

		public void GetBox(out Vector3 min, out Vector3 max)
		{
			if (isBox) { min = a; max = b; return; }
			Vector3 r = new Vector3(radius, radius, radius);
			min = Min(a, b) - r;
			max = Max(a, b) + r;
		}

		// The point of the core (box, or segment) nearest to p.
		public Vector3 Closest(Vector3 p)
		{
			if (isBox) return Max(a, Min(b, p));
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2) : 0f;
			return a + ab * t;
		}

		// The distance from p to the shape (0 or less inside).
		public float Distance(Vector3 p) => (p - Closest(p)).magnitude - (isBox ? 0f : radius);

		public bool Overlaps(Shape o)
		{
			if (isBox && o.isBox) return a.x <= o.b.x && o.a.x <= b.x && a.y <= o.b.y && o.a.y <= b.y && a.z <= o.b.z && o.a.z <= b.z;
			Shape cap = isBox ? o : this, other = isBox ? this : o;
			return other.MinDistanceAlong(cap.a, cap.b) <= cap.radius;
		}

		// The least distance from the segment p..q to the shape (the distance is convex along it).
		public float MinDistanceAlong(Vector3 p, Vector3 q)
		{
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 40 && (q - p).sqrMagnitude > 0f; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (Distance(p + (q - p) * m1) <= Distance(p + (q - p) * m2)) hi = m2; else lo = m1;
			}
			return Distance(p + (q - p) * ((lo + hi) * 0.5f));
		}

		// Where a ray (unit direction) first meets the shape grown by `grow`, not counting a start inside.
		public bool Cast(Vector3 origin, Vector3 dir, float maxDistance, float grow, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			GetBox(out Vector3 min, out Vector3 max);
			Vector3 g = new Vector3(grow, grow, grow);
			if (!Slab(origin, dir, min - g, max + g, out float t0, out float t1, out int axis) || t0 > maxDistance) return false;
			if (isBox && grow == 0f)
			{
				if (t0 <= 0f) return false;
				distance = t0;
				normal = Vector3.zero;
				if (axis == 0) normal.x = -Mathf.Sign(dir.x); else if (axis == 1) normal.y = -Mathf.Sign(dir.y); else normal.z = -Mathf.Sign(dir.z);
				return true;
			}
			if (Distance(origin) - grow <= 0f) return false;
			t0 = Mathf.Max(t0, 0f);
			t1 = Mathf.Min(t1, maxDistance);
			float lo = t0, hi = t1;
			for (int i = 0; i < 50; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (Distance(origin + dir * m1) <= Distance(origin + dir * m2)) hi = m2; else lo = m1;
			}
			float tm = (lo + hi) * 0.5f;
			if (Distance(origin + dir * tm) - grow > 1e-4f) return false;
			lo = t0; hi = tm;
			for (int i = 0; i < 50; i++)
			{
				float m = (lo + hi) * 0.5f;
				if (Distance(origin + dir * m) - grow <= 0f) hi = m; else lo = m;
			}
			distance = hi;
			Vector3 p = origin + dir * hi;
			normal = (p - Closest(p)).normalized;
			return true;
		}

		// The ray's entry and exit along an axis-aligned box, and the axis it enters through.
		static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tIn, out float tOut, out int axis)
		{
			tIn = float.NegativeInfinity; tOut = float.PositiveInfinity; axis = 0;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (di == 0f) { if (oi < lo || oi > hi) return false; continue; }
				float ta = (lo - oi) / di, tb = (hi - oi) / di;
				if (ta > tb) (ta, tb) = (tb, ta);
				if (ta > tIn) { tIn = ta; axis = i; }
				if (tb < tOut) tOut = tb;
			}
			return tIn <= tOut && tOut >= 0f;
		}

		static Vector3 Min(Vector3 p, Vector3 q) => new Vector3(Mathf.Min(p.x, q.x), Mathf.Min(p.y, q.y), Mathf.Min(p.z, q.z));
		static Vector3 Max(Vector3 p, Vector3 q) => new Vector3(Mathf.Max(p.x, q.x), Mathf.Max(p.y, q.y), Mathf.Max(p.z, q.z));
	}
}

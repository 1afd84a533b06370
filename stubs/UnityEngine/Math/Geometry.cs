// Stand-in for UnityEngine's Rect, Bounds, Ray and Plane (the real engine is not available here): Unity's formulas.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float m_x, m_y, m_w, m_h;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }

		public float x { get => m_x; set => m_x = value; }
		public float y { get => m_y; set => m_y = value; }
		public float width { get => m_w; set => m_w = value; }
		public float height { get => m_h; set => m_h = value; }
		public float xMin { get => Math.Min(m_x, m_x + m_w); set { float old = xMax; m_x = value; m_w = old - m_x; } }
		public float yMin { get => Math.Min(m_y, m_y + m_h); set { float old = yMax; m_y = value; m_h = old - m_y; } }
		public float xMax { get => Math.Max(m_x, m_x + m_w); set { m_w = value - m_x; } }
		public float yMax { get => Math.Max(m_y, m_y + m_h); set { m_h = value - m_y; } }
		public bool Equals(Rect o) => m_x.Equals(o.m_x) && m_y.Equals(o.m_y) && m_w.Equals(o.m_w) && m_h.Equals(o.m_h);
		public override bool Equals(object o) => o is Rect r && Equals(r);
		public override int GetHashCode() => m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h);
	}

	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_center, m_extents;

		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		public Vector3 center { get => m_center; set => m_center = value; }
		public Vector3 extents { get => m_extents; set => m_extents = value; }
		public Vector3 min { get => m_center - m_extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_center + m_extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max) { m_extents = (max - min) * 0.5f; m_center = min + m_extents; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public bool Intersects(Bounds b)
		{
			Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}
		public bool Equals(Bounds o) => m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2);
		public override string ToString() => "Center: " + m_center + ", Extents: " + m_extents;
	}

	public struct Ray
	{
		Vector3 m_origin, m_direction;

		public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
		public Vector3 origin { get => m_origin; set => m_origin = value; }
		public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }
		public override string ToString() => "Origin: " + m_origin + ", Dir: " + m_direction;
	}

	/// <summary>
	/// Only the default plane can be built in this stub, so its normal and distance stay zero and
	/// ToString always prints zeros, unlike Unity's Plane, which has constructors and methods such
	/// as Raycast and GetDistanceToPoint that set and use these fields.
	/// </summary>
	public struct Plane
	{
		Vector3 m_normal;
		float m_distance;
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(normal:({0:F1}, {1:F1}, {2:F1}), distance:{3:F1})", m_normal.x, m_normal.y, m_normal.z, m_distance);
	}
}

// Stand-in for Unity's UnityEngine: Rect, RectOffset, Bounds, Ray, Plane and Random.
using System;
using System.Globalization;

namespace UnityEngine
{
    // the padding of a layout (the UI's layout groups, EnhancedScroller)
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin, m_YMin, m_Width, m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public Vector2 size { get => new Vector2(m_Width, m_Height); set { m_Width = value.x; m_Height = value.y; } }
        public float xMin { get => m_XMin; set { float old = xMax; m_XMin = value; m_Width = old - m_XMin; } }
        public float yMin { get => m_YMin; set { float old = yMax; m_YMin = value; m_Height = old - m_YMin; } }
        public float xMax { get => m_Width + m_XMin; set => m_Width = value - m_XMin; }
        public float yMax { get => m_Height + m_YMin; set => m_Height = value - m_YMin; }
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public static bool operator ==(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        /// <summary>
        /// Unity's Rect.Equals compares each field with float.Equals, so there a rect with a NaN
        /// field equals itself. Going through == here makes such a rect unequal to itself.
        /// </summary>
        public bool Equals(Rect other) => this == other;
        public override bool Equals(object other) => other is Rect r && this == r;
        public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
        public override string ToString()
        {
            var ci = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString("F2", ci) + ", y:" + y.ToString("F2", ci) + ", width:" + width.ToString("F2", ci) + ", height:" + height.ToString("F2", ci) + ")";
        }
    }

    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        public void Encapsulate(Bounds bounds) { Encapsulate(bounds.center - bounds.extents); Encapsulate(bounds.center + bounds.extents); }
        public bool Contains(Vector3 p)
        {
            Vector3 a = min, b = max;
            return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z;
        }
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 bmin = min, bmax = max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (MathF.Abs(d) < 1e-12f)
                {
                    if (o < bmin[i] || o > bmax[i]) { distance = 0f; return false; }
                }
                else
                {
                    float t1 = (bmin[i] - o) / d, t2 = (bmax[i] - o) / d;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                    tmin = MathF.Max(tmin, t1); tmax = MathF.Min(tmax, t2);
                    if (tmin > tmax) { distance = 0f; return false; }
                }
            }
            if (tmax < 0f) { distance = 0f; return false; }
            distance = tmin >= 0f ? tmin : 0f;
            return true;
        }
        public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }

    public struct Ray
    {
        private Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }
        public Plane(Vector3 a, Vector3 b, Vector3 c) { m_Normal = Vector3.Cross(b - a, c - a).normalized; m_Distance = -Vector3.Dot(m_Normal, a); }

        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }

        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { this = new Plane(inNormal, inPoint); }
        public void Set3Points(Vector3 a, Vector3 b, Vector3 c) { this = new Plane(a, b, c); }
        public Vector3 ClosestPointOnPlane(Vector3 point) => point - m_Normal * GetDistanceToPoint(point);
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
        public override string ToString() => "(normal:" + m_Normal + ", distance:" + m_Distance.ToString("F1", CultureInfo.InvariantCulture) + ")";
    }

    // Xorshift128, seeded like Unity's InitState; a fixed seed at start so runs repeat.
    public static class Random
    {
        [Serializable]
        public struct State { internal uint s0, s1, s2, s3; }

        private static State s_State;

        /// <summary>
        /// Unity seeds its generator from an arbitrary value when the application starts, so the
        /// sequence changes from run to run. This stub always starts from seed 0 until InitState is
        /// called.
        /// </summary>
        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            unchecked
            {
                s_State.s0 = (uint)seed;
                s_State.s1 = s_State.s0 * 1812433253u + 1u;
                s_State.s2 = s_State.s1 * 1812433253u + 1u;
                s_State.s3 = s_State.s2 * 1812433253u + 1u;
            }
        }
        public static State state { get => s_State; set => s_State = value; }

        private static uint NextUInt()
        {
            unchecked
            {
                uint t = s_State.s0;
                t ^= t << 11;
                t ^= t >> 8;
                s_State.s0 = s_State.s1; s_State.s1 = s_State.s2; s_State.s2 = s_State.s3;
                s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t;
                return s_State.s3;
            }
        }

        public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => Mathf.LerpUnclamped(minInclusive, maxInclusive, 1f - value);
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive) return minInclusive + (int)(NextUInt() % (uint)(maxExclusive - minInclusive));
            if (maxExclusive < minInclusive) return minInclusive - (int)(NextUInt() % (uint)(minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}

// Stand-in for Unity's UnityEngine: Quaternion and Matrix4x4.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        private const float kEpsilon = 1E-06f;
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion a, Quaternion b)
            => new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            Vector3 r;
            r.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            r.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            r.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return r;
        }

        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 1f - kEpsilon;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        private static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = MathF.Min(MathF.Abs(Dot(a, b)), 1f);
            return dot > 1f - kEpsilon ? 0f : MathF.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(half));
        }

        public void ToAngleAxis(out float angle, out Vector3 axis)
        {
            Quaternion q = Normalize(this);
            if (q.w < 0f) { q.x = -q.x; q.y = -q.y; q.z = -q.z; q.w = -q.w; }
            angle = 2f * MathF.Acos(Mathf.Clamp(q.w, -1f, 1f)) * Mathf.Rad2Deg;
            float s = MathF.Sqrt(MathF.Max(0f, 1f - q.w * q.w));
            axis = s < 1e-6f ? Vector3.right : new Vector3(q.x / s, q.y / s, q.z / s);
        }

        // Unity order: Z first, then X, then Y (q = qy * qx * qz).
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            var qx = new Quaternion(MathF.Sin(hx), 0f, 0f, MathF.Cos(hx));
            var qy = new Quaternion(0f, MathF.Sin(hy), 0f, MathF.Cos(hy));
            var qz = new Quaternion(0f, 0f, MathF.Sin(hz), MathF.Cos(hz));
            return qy * qx * qz;
        }
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = this;
                float sx = 2f * (q.w * q.x - q.y * q.z);
                float ex, ey, ez;
                if (MathF.Abs(sx) < 0.999999f)
                {
                    ex = MathF.Asin(sx);
                    ey = MathF.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y));
                    ez = MathF.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z));
                }
                else
                {
                    ex = MathF.CopySign(Mathf.PI / 2f, sx);
                    ey = MathF.Atan2(-2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z));
                    ez = 0f;
                }
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }
        private static float Wrap(float deg)
        {
            deg %= 360f;
            if (deg < 0f) deg += 360f;
            if (deg >= 360f) deg -= 360f;
            return deg;
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = Dot(q, q);
            if (n < 1e-20f) return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        internal static Quaternion Normalize(Quaternion q)
        {
            float mag = MathF.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }
        public Quaternion normalized => Normalize(this);

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward vector gives identity in this stub with nothing logged, whereas Unity
            // also returns identity but logs that the look rotation viewing vector is zero.
            if (forward.sqrMagnitude < 1e-12f) return identity;
            Vector3 f = forward.normalized;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f)
            {
                // up and forward are parallel: rotate from +Z to forward
                return FromToRotation(Vector3.forward, f);
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        // Rotation whose matrix has the columns r, u, f.
        internal static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            float m00 = r.x, m01 = u.x, m02 = f.x;
            float m10 = r.y, m11 = u.y, m12 = f.y;
            float m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = MathF.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        internal static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 a = fromDirection.normalized, b = toDirection.normalized;
            if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f) return identity;
            float dot = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
            if (dot > 1f - 1e-6f) return identity;
            if (dot < -1f + 1e-6f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, a);
                if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, a);
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(a, b);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float dot = Dot(a, b);
            if (dot < 0f) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            if (dot > 0.9995f) return LerpUnclamped(a, b, t);
            float theta = MathF.Acos(Mathf.Clamp(dot, -1f, 1f));
            float sin = MathF.Sin(theta);
            float wa = MathF.Sin((1f - t) * theta) / sin, wb = MathF.Sin(t * theta) / sin;
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        private static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        public bool Equals(Quaternion other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        public override string ToString()
            => "(" + x.ToString("F5", CultureInfo.InvariantCulture) + ", " + y.ToString("F5", CultureInfo.InvariantCulture) + ", " + z.ToString("F5", CultureInfo.InvariantCulture) + ", " + w.ToString("F5", CultureInfo.InvariantCulture) + ")";
    }

    // Column-major like Unity: mRC is row R, column C.
    [Serializable]
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }
        public static Matrix4x4 identity
        {
            get { var m = new Matrix4x4(); m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f; return m; }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    float s = 0f;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
            return r;
        }
        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
            => new Vector4(
                m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
                m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
                m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
                m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
        public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
            float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
            float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            w = 1f / w;
            return new Vector3(x * w, y * w, z * w);
        }
        public Vector3 MultiplyPoint3x4(Vector3 p)
            => new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        public Vector3 MultiplyVector(Vector3 v)
            => new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        internal static Matrix4x4 Scale(Vector3 v)
        {
            var m = new Matrix4x4(); m.m00 = v.x; m.m11 = v.y; m.m22 = v.z; m.m33 = 1f; return m;
        }
        private static Matrix4x4 Rotate(Quaternion q)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            var m = new Matrix4x4();
            m.m00 = 1f - (yy + zz); m.m10 = xy + wz; m.m20 = xz - wy;
            m.m01 = xy - wz; m.m11 = 1f - (xx + zz); m.m21 = yz + wx;
            m.m02 = xz + wy; m.m12 = yz - wx; m.m22 = 1f - (xx + yy);
            m.m33 = 1f;
            return m;
        }
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 r = Rotate(q);
            r.m00 *= s.x; r.m10 *= s.x; r.m20 *= s.x;
            r.m01 *= s.y; r.m11 *= s.y; r.m21 *= s.y;
            r.m02 *= s.z; r.m12 *= s.z; r.m22 *= s.z;
            r.m03 = pos.x; r.m13 = pos.y; r.m23 = pos.z;
            return r;
        }
        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) { this = TRS(pos, q, s); }

        internal static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cot = 1f / MathF.Tan(fov * Mathf.Deg2Rad * 0.5f);
            var m = new Matrix4x4();
            m.m00 = cot / aspect;
            m.m11 = cot;
            m.m22 = (zFar + zNear) / (zNear - zFar);
            m.m23 = 2f * zFar * zNear / (zNear - zFar);
            m.m32 = -1f;
            return m;
        }

        public Matrix4x4 inverse => Invert(this, out _);

        private static Matrix4x4 Invert(Matrix4x4 mat, out float det)
        {
            double M(int r, int c) => mat[r, c];
            var inv = new double[4, 4];
            inv[0, 0] = M(1, 1) * M(2, 2) * M(3, 3) - M(1, 1) * M(2, 3) * M(3, 2) - M(2, 1) * M(1, 2) * M(3, 3) + M(2, 1) * M(1, 3) * M(3, 2) + M(3, 1) * M(1, 2) * M(2, 3) - M(3, 1) * M(1, 3) * M(2, 2);
            inv[1, 0] = -M(1, 0) * M(2, 2) * M(3, 3) + M(1, 0) * M(2, 3) * M(3, 2) + M(2, 0) * M(1, 2) * M(3, 3) - M(2, 0) * M(1, 3) * M(3, 2) - M(3, 0) * M(1, 2) * M(2, 3) + M(3, 0) * M(1, 3) * M(2, 2);
            inv[2, 0] = M(1, 0) * M(2, 1) * M(3, 3) - M(1, 0) * M(2, 3) * M(3, 1) - M(2, 0) * M(1, 1) * M(3, 3) + M(2, 0) * M(1, 3) * M(3, 1) + M(3, 0) * M(1, 1) * M(2, 3) - M(3, 0) * M(1, 3) * M(2, 1);
            inv[3, 0] = -M(1, 0) * M(2, 1) * M(3, 2) + M(1, 0) * M(2, 2) * M(3, 1) + M(2, 0) * M(1, 1) * M(3, 2) - M(2, 0) * M(1, 2) * M(3, 1) - M(3, 0) * M(1, 1) * M(2, 2) + M(3, 0) * M(1, 2) * M(2, 1);
            inv[0, 1] = -M(0, 1) * M(2, 2) * M(3, 3) + M(0, 1) * M(2, 3) * M(3, 2) + M(2, 1) * M(0, 2) * M(3, 3) - M(2, 1) * M(0, 3) * M(3, 2) - M(3, 1) * M(0, 2) * M(2, 3) + M(3, 1) * M(0, 3) * M(2, 2);
            inv[1, 1] = M(0, 0) * M(2, 2) * M(3, 3) - M(0, 0) * M(2, 3) * M(3, 2) - M(2, 0) * M(0, 2) * M(3, 3) + M(2, 0) * M(0, 3) * M(3, 2) + M(3, 0) * M(0, 2) * M(2, 3) - M(3, 0) * M(0, 3) * M(2, 2);
            inv[2, 1] = -M(0, 0) * M(2, 1) * M(3, 3) + M(0, 0) * M(2, 3) * M(3, 1) + M(2, 0) * M(0, 1) * M(3, 3) - M(2, 0) * M(0, 3) * M(3, 1) - M(3, 0) * M(0, 1) * M(2, 3) + M(3, 0) * M(0, 3) * M(2, 1);
            inv[3, 1] = M(0, 0) * M(2, 1) * M(3, 2) - M(0, 0) * M(2, 2) * M(3, 1) - M(2, 0) * M(0, 1) * M(3, 2) + M(2, 0) * M(0, 2) * M(3, 1) + M(3, 0) * M(0, 1) * M(2, 2) - M(3, 0) * M(0, 2) * M(2, 1);
            inv[0, 2] = M(0, 1) * M(1, 2) * M(3, 3) - M(0, 1) * M(1, 3) * M(3, 2) - M(1, 1) * M(0, 2) * M(3, 3) + M(1, 1) * M(0, 3) * M(3, 2) + M(3, 1) * M(0, 2) * M(1, 3) - M(3, 1) * M(0, 3) * M(1, 2);
            inv[1, 2] = -M(0, 0) * M(1, 2) * M(3, 3) + M(0, 0) * M(1, 3) * M(3, 2) + M(1, 0) * M(0, 2) * M(3, 3) - M(1, 0) * M(0, 3) * M(3, 2) - M(3, 0) * M(0, 2) * M(1, 3) + M(3, 0) * M(0, 3) * M(1, 2);
            inv[2, 2] = M(0, 0) * M(1, 1) * M(3, 3) - M(0, 0) * M(1, 3) * M(3, 1) - M(1, 0) * M(0, 1) * M(3, 3) + M(1, 0) * M(0, 3) * M(3, 1) + M(3, 0) * M(0, 1) * M(1, 3) - M(3, 0) * M(0, 3) * M(1, 1);
            inv[3, 2] = -M(0, 0) * M(1, 1) * M(3, 2) + M(0, 0) * M(1, 2) * M(3, 1) + M(1, 0) * M(0, 1) * M(3, 2) - M(1, 0) * M(0, 2) * M(3, 1) - M(3, 0) * M(0, 1) * M(1, 2) + M(3, 0) * M(0, 2) * M(1, 1);
            inv[0, 3] = -M(0, 1) * M(1, 2) * M(2, 3) + M(0, 1) * M(1, 3) * M(2, 2) + M(1, 1) * M(0, 2) * M(2, 3) - M(1, 1) * M(0, 3) * M(2, 2) - M(2, 1) * M(0, 2) * M(1, 3) + M(2, 1) * M(0, 3) * M(1, 2);
            inv[1, 3] = M(0, 0) * M(1, 2) * M(2, 3) - M(0, 0) * M(1, 3) * M(2, 2) - M(1, 0) * M(0, 2) * M(2, 3) + M(1, 0) * M(0, 3) * M(2, 2) + M(2, 0) * M(0, 2) * M(1, 3) - M(2, 0) * M(0, 3) * M(1, 2);
            inv[2, 3] = -M(0, 0) * M(1, 1) * M(2, 3) + M(0, 0) * M(1, 3) * M(2, 1) + M(1, 0) * M(0, 1) * M(2, 3) - M(1, 0) * M(0, 3) * M(2, 1) - M(2, 0) * M(0, 1) * M(1, 3) + M(2, 0) * M(0, 3) * M(1, 1);
            inv[3, 3] = M(0, 0) * M(1, 1) * M(2, 2) - M(0, 0) * M(1, 2) * M(2, 1) - M(1, 0) * M(0, 1) * M(2, 2) + M(1, 0) * M(0, 2) * M(2, 1) + M(2, 0) * M(0, 1) * M(1, 2) - M(2, 0) * M(0, 2) * M(1, 1);
            double d = M(0, 0) * inv[0, 0] + M(0, 1) * inv[1, 0] + M(0, 2) * inv[2, 0] + M(0, 3) * inv[3, 0];
            det = (float)d;
            var r = new Matrix4x4();
            if (d == 0.0) return r;
            double invDet = 1.0 / d;
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[i, j] = (float)(inv[i, j] * invDet);
            return r;
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++) if (this[i] != other[i]) return false;
            return true;
        }
        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
        public override int GetHashCode()
        {
            int h = 0;
            for (int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode();
            return h;
        }
        public override string ToString()
        {
            var ci = CultureInfo.InvariantCulture;
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
                sb.Append(this[r, 0].ToString("F5", ci)).Append('\t').Append(this[r, 1].ToString("F5", ci)).Append('\t')
                  .Append(this[r, 2].ToString("F5", ci)).Append('\t').Append(this[r, 3].ToString("F5", ci)).Append('\n');
            return sb.ToString();
        }
    }
}

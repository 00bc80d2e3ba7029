// Stand-in for Unity's UnityEngine: Color, Color32, Gradient, AnimationCurve and Keyframe.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public float this[int index]
        {
            get { switch (index) { case 0: return r; case 1: return g; case 2: return b; case 3: return a; default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!"); } }
            set { switch (index) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; case 3: a = value; break; default: throw new IndexOutOfRangeException("Invalid Color index(" + index + ")!"); } }
        }

        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
        public float maxColorComponent => Mathf.Max(Mathf.Max(r, g), b);
        public Color linear => new Color(Mathf.GammaToLinearSpace(r), Mathf.GammaToLinearSpace(g), Mathf.GammaToLinearSpace(b), a);
        public Color gamma => new Color(Mathf.LinearToGammaSpace(r), Mathf.LinearToGammaSpace(g), Mathf.LinearToGammaSpace(b), a);

        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color a, Color b, float t)
            => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);
        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            Color result = white;
            if (S == 0f) { result.r = V; result.g = V; result.b = V; }
            else if (V == 0f) { result.r = 0f; result.g = 0f; result.b = 0f; }
            else
            {
                float h = H * 6f;
                int i = (int)MathF.Floor(h);
                float f = h - i;
                float p = V * (1f - S);
                float q = V * (1f - S * f);
                float t = V * (1f - S * (1f - f));
                switch (i)
                {
                    case -1: result.r = V; result.g = p; result.b = q; break;
                    case 0: result.r = V; result.g = t; result.b = p; break;
                    case 1: result.r = q; result.g = V; result.b = p; break;
                    case 2: result.r = p; result.g = V; result.b = t; break;
                    case 3: result.r = p; result.g = q; result.b = V; break;
                    case 4: result.r = t; result.g = p; result.b = V; break;
                    case 5: result.r = V; result.g = p; result.b = q; break;
                    case 6: result.r = V; result.g = t; result.b = p; break;
                }
                if (!hdr)
                {
                    result.r = Mathf.Clamp01(result.r); result.g = Mathf.Clamp01(result.g); result.b = Mathf.Clamp01(result.b);
                }
            }
            return result;
        }

        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            float max = Mathf.Max(rgbColor.r, Mathf.Max(rgbColor.g, rgbColor.b));
            float min = Mathf.Min(rgbColor.r, Mathf.Min(rgbColor.g, rgbColor.b));
            float delta = max - min;
            V = max;
            S = max > 0f ? delta / max : 0f;
            if (delta <= 0f) { H = 0f; return; }
            float h;
            if (max == rgbColor.r) h = (rgbColor.g - rgbColor.b) / delta;
            else if (max == rgbColor.g) h = 2f + (rgbColor.b - rgbColor.r) / delta;
            else h = 4f + (rgbColor.r - rgbColor.g) / delta;
            h /= 6f;
            if (h < 0f) h += 1f;
            H = h;
        }

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
        public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        public static Color operator *(float b, Color a) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        public static Color operator /(Color a, float b) => new Color(a.r / b, a.g / b, a.b / b, a.a / b);
        public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => ((Vector4)this).GetHashCode();
        public override string ToString()
        {
            var ci = CultureInfo.InvariantCulture;
            return "RGBA(" + r.ToString("F3", ci) + ", " + g.ToString("F3", ci) + ", " + b.ToString("F3", ci) + ", " + a.ToString("F3", ci) + ")";
        }
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c)
            => new Color32((byte)Mathf.Round(Mathf.Clamp01(c.r) * 255f), (byte)Mathf.Round(Mathf.Clamp01(c.g) * 255f),
                           (byte)Mathf.Round(Mathf.Clamp01(c.b) * 255f), (byte)Mathf.Round(Mathf.Clamp01(c.a) * 255f));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
        }
        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color32 c && Equals(c);
        public override int GetHashCode() => (r << 24) | (g << 16) | (b << 8) | a;
        public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = Sorted(value);
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = Sorted(value);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = Sorted(colorKeys);
            m_AlphaKeys = Sorted(alphaKeys);
        }

        private static GradientColorKey[] Sorted(GradientColorKey[] keys)
        {
            var copy = (GradientColorKey[])(keys ?? new GradientColorKey[0]).Clone();
            Array.Sort(copy, (p, q) => p.time.CompareTo(q.time));
            return copy;
        }
        private static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
        {
            var copy = (GradientAlphaKey[])(keys ?? new GradientAlphaKey[0]).Clone();
            Array.Sort(copy, (p, q) => p.time.CompareTo(q.time));
            return copy;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_ColorKeys[i].time < time) i++;
                if (i == 0) c = m_ColorKeys[0].color;
                else if (i == n) c = m_ColorKeys[n - 1].color;
                else if (mode == GradientMode.Fixed) c = m_ColorKeys[i].color;
                else
                {
                    var k0 = m_ColorKeys[i - 1]; var k1 = m_ColorKeys[i];
                    float span = k1.time - k0.time;
                    float t = span > 0f ? (time - k0.time) / span : 0f;
                    c = Color.LerpUnclamped(k0.color, k1.color, t);
                }
            }
            float alpha = 1f;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                int i = 0;
                while (i < m && m_AlphaKeys[i].time < time) i++;
                if (i == 0) alpha = m_AlphaKeys[0].alpha;
                else if (i == m) alpha = m_AlphaKeys[m - 1].alpha;
                else if (mode == GradientMode.Fixed) alpha = m_AlphaKeys[i].alpha;
                else
                {
                    var k0 = m_AlphaKeys[i - 1]; var k1 = m_AlphaKeys[i];
                    float span = k1.time - k0.time;
                    float t = span > 0f ? (time - k0.time) / span : 0f;
                    alpha = Mathf.LerpUnclamped(k0.alpha, k1.alpha, t);
                }
            }
            c.a = alpha;
            return c;
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (mode != other.mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
                if (m_ColorKeys[i].color != other.m_ColorKeys[i].color || m_ColorKeys[i].time != other.m_ColorKeys[i].time) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++)
                if (m_AlphaKeys[i].alpha != other.m_AlphaKeys[i].alpha || m_AlphaKeys[i].time != other.m_AlphaKeys[i].time) return false;
            return true;
        }
        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public override int GetHashCode() => m_ColorKeys.Length * 31 + m_AlphaKeys.Length;
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys;
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set
            {
                m_Keys = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
            }
        }
        public int length => m_Keys.Length;
        public Keyframe this[int index] => m_Keys[index];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Keys.Length; i++) if (m_Keys[i].time == key.time) return -1;
            var list = new System.Collections.Generic.List<Keyframe>(m_Keys) { key };
            list.Sort((p, q) => p.time.CompareTo(q.time));
            m_Keys = list.ToArray();
            return list.IndexOf(key);
        }
        public int MoveKey(int index, Keyframe key)
        {
            RemoveKey(index);
            return AddKey(key);
        }
        public void RemoveKey(int index)
        {
            var list = new System.Collections.Generic.List<Keyframe>(m_Keys);
            list.RemoveAt(index);
            m_Keys = list.ToArray();
        }

        // Cubic Hermite between keys using their tangents (a straight line when tangents are the slope).
        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
    }
}

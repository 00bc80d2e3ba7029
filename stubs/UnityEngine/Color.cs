// Stand-in for Unity's UnityEngine: Color, Color32 and Gradient.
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

        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;

        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color a, Color b, float t)
            => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        public static Color operator /(Color a, float b) => new Color(a.r / b, a.g / b, a.b / b, a.a / b);
        public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);

        /// <summary>
        /// Unity's Equals compares each channel with float.Equals, so there a color with a NaN
        /// channel equals itself. The == used here makes such a color unequal to itself.
        /// </summary>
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
}

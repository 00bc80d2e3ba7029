// Stand-in for Unity's UnityEngine: rendering assets kept, not drawn (Mesh, Material, Shader, textures, sprites, renderers, lights).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
    public enum LightShadowResolution { FromQualitySettings = -1, VeryHigh = 3 }
}

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum FilterMode { Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum LightType { Directional = 1, Point = 2 }
    public enum LightShadows { None = 0, Soft = 2 }
    public enum FogMode { Linear = 1, ExponentialSquared = 3 }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // the properties that the shader asset declares (the art is not here: the host names them)
        internal readonly HashSet<string> m_Properties = new HashSet<string>();
        public static Shader Declare(string name, params string[] properties)
        {
            Shader shader = Find(name);
            shader.m_Properties.UnionWith(properties);
            return shader;
        }

        /// <summary>
        /// Unlike Unity's Shader.Find, which gives null for a shader it cannot find, this stub
        /// makes and keeps a new Shader for any non-null name, so a later Find or Declare of that
        /// name returns the same instance.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out var s)) { s = new Shader { name = name }; s_Shaders[name] = s; }
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value;
            foreach (var k in source.m_Keywords) m_Keywords.Add(k);
            m_RenderQueue = source.m_RenderQueue;
        }
        internal Material() : this(Shader.Find("Standard")) { }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        private T Get<T>(string name, T fallback) => m_Values.TryGetValue(name, out var v) && v is T t ? t : fallback;

        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public Color GetColor(string name) => Get(name, m_Values.ContainsKey(name) ? Color.clear : (name == "_Color" ? Color.white : Color.clear));
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void SetTextureOffset(string name, Vector2 value) => m_Values[name + "_ST_offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST_offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 value) => m_Values[name + "_ST_scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST_scale", Vector2.one);
        /// <summary>
        /// _Color and _MainTex count as properties of every material here, whatever the shader; in
        /// Unity, HasProperty depends on what the material's shader declares.
        /// </summary>
        public bool HasProperty(string name) => m_Values.ContainsKey(name) || name == "_Color" || name == "_MainTex" || (shader != null && shader.m_Properties.Contains(name));
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public virtual int mipmapCount => 1;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Resize(width, height); format = textureFormat; m_MipChain = mipChain; }
        /// <summary>
        /// The linear argument is ignored in this stub; Unity uses it to choose linear rather than
        /// sRGB sampling for the texture.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(0, width); m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, m_Width - 1) : ((x % m_Width) + m_Width) % m_Width;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, m_Height - 1) : ((y % m_Height) + m_Height) % m_Height;
            return m_Pixels[y * m_Width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null) return;
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }
        public Color32[] GetPixels32()
        {
            var r = new Color32[m_Pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i];
            return r;
        }
        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < Math.Min(colors.Length, m_Pixels.Length); i++) m_Pixels[i] = colors[i];
        }
        public void Apply() => Apply(true);
        /// <summary>
        /// When updateMipmaps is true, Apply here only drops the mip levels set through
        /// SetPixels32(colors, miplevel), so later levels are averaged from level 0 again; Unity
        /// also uploads the pixels to the GPU, and the makeNoLongerReadable argument is ignored
        /// here.
        /// </summary>
        public void Apply(bool updateMipmaps) { if (updateMipmaps) m_Mips = null; }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => Apply(updateMipmaps);

        // mip levels: set ones kept, the others worked out from level 0 by averaging blocks of pixels
        private bool m_MipChain;
        private Dictionary<int, Color32[]> m_Mips;
        public override int mipmapCount => m_MipChain ? 1 + (int)Math.Log2(Math.Max(1, Math.Max(m_Width, m_Height))) : 1;
        public Color32[] GetPixels32(int miplevel)
        {
            if (miplevel == 0) return GetPixels32();
            if (m_Mips != null && m_Mips.TryGetValue(miplevel, out var kept)) return (Color32[])kept.Clone();
            int w = Math.Max(1, m_Width >> miplevel), h = Math.Max(1, m_Height >> miplevel), bw = m_Width / w, bh = m_Height / h;
            var r = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color sum = Color.clear;
                    for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) sum += m_Pixels[(y * bh + j) * m_Width + x * bw + i];
                    r[y * w + x] = sum / (bw * bh);
                }
            return r;
        }
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (miplevel == 0) SetPixels32(colors);
            else (m_Mips ??= new Dictionary<int, Color32[]>())[miplevel] = (Color32[])colors.Clone();
        }
        /// <summary>
        /// Empty in this stub, so format stays as it was; Unity's Compress converts the texture to
        /// a compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }

        // Reads the size from a PNG or JPEG header; pixels are left blank (white).
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// Unity decodes the image and may change the texture's format; this stub keeps the format
        /// it had.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || !ImageSize(data, out int w, out int h)) return false;
            Resize(w, h);
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.white;
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length > 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if ((marker >= 0xC0 && marker <= 0xCF) && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Cubemap : Texture
    {
        public TextureFormat format { get; }
        public Cubemap(int width, TextureFormat format, bool mipmap) { m_Width = width; m_Height = width; this.format = format; }
    }

    public class RenderTexture : Texture
    {
        public UnityEngine.Rendering.TextureDimension dimension { get; set; } = UnityEngine.Rendering.TextureDimension.Tex2D;
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.depth = depth; this.format = format; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// pixelsPerUnit is ignored in this stub; Unity keeps it to size the sprite in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
    }
}

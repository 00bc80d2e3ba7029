// Stand-in for Unity's UnityEngine: rendering assets kept, not drawn (Mesh, Material, Shader, textures, sprites, renderers, lights).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum ReflectionProbeMode { Baked = 0, Realtime = 1, Custom = 2 }
    public enum ReflectionProbeRefreshMode { OnAwake = 0, EveryFrame = 1, ViaScripting = 2 }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce = 0, IndividualFaces = 1, NoTimeSlicing = 2 }
    public enum ReflectionProbeClearFlags { Skybox = 1, SolidColor = 2 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum CullMode { Off = 0, Front = 1, Back = 2 }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47, ASTC_4x4 = 48 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum CubemapFace { Unknown = -1, PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
        public int maximumLOD { get; set; } = -1;
        public static int globalMaximumLOD { get; set; } = -1;
        public bool isSupported => true;
        public int renderQueue => 2000;

        // the properties that the shader asset declares (the art is not here: the host names them)
        internal readonly HashSet<string> m_Properties = new HashSet<string>();
        public static Shader Declare(string name, params string[] properties)
        {
            Shader shader = Find(name);
            shader.m_Properties.UnionWith(properties);
            return shader;
        }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out var s)) { s = new Shader { name = name }; s_Shaders[name] = s; }
            return s;
        }
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_Ids.Count + 1; s_Ids[name] = id; }
                return id;
            }
        }
        internal static string NameOf(int id)
        {
            lock (s_Ids) foreach (var kv in s_Ids) if (kv.Value == id) return kv.Key;
            return "#" + id;
        }
        public static void SetGlobalFloat(string name, float value) => s_Globals[name] = value;
        public static void SetGlobalFloat(int id, float value) => s_Globals[NameOf(id)] = value;
        public static void SetGlobalColor(string name, Color value) => s_Globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_Globals[name] = value;
        public static void SetGlobalTexture(string name, Texture value) => s_Globals[name] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_Globals[name] = value;
        public static float GetGlobalFloat(string name) => s_Globals.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public static void EnableKeyword(string keyword) => s_Globals["#kw:" + keyword] = true;
        public static void DisableKeyword(string keyword) => s_Globals.Remove("#kw:" + keyword);
        public static bool IsKeywordEnabled(string keyword) => s_Globals.ContainsKey("#kw:" + keyword);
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

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); set => m_RenderQueue = value; }
        public string[] shaderKeywords { get => new List<string>(m_Keywords).ToArray(); set { m_Keywords.Clear(); if (value != null) foreach (var k in value) m_Keywords.Add(k); } }
        public bool enableInstancing { get; set; }
        public int passCount => 1;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        private T Get<T>(string name, T fallback) => m_Values.TryGetValue(name, out var v) && v is T t ? t : fallback;

        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.NameOf(nameID), value);
        public float GetFloat(string name) => Get(name, 0f);
        public float GetFloat(int nameID) => GetFloat(Shader.NameOf(nameID));
        public void SetInt(string name, int value) => m_Values[name] = (float)value;
        public void SetInt(int nameID, int value) => SetInt(Shader.NameOf(nameID), value);
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetInteger(string name, int value) => SetInt(name, value);
        public int GetInteger(string name) => GetInt(name);
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.NameOf(nameID), value);
        public Color GetColor(string name) => Get(name, m_Values.ContainsKey(name) ? Color.clear : (name == "_Color" ? Color.white : Color.clear));
        public Color GetColor(int nameID) => GetColor(Shader.NameOf(nameID));
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.NameOf(nameID), value);
        public Vector4 GetVector(string name) => m_Values.TryGetValue(name, out var v) ? (v is Color c ? (Vector4)c : v is Vector4 x ? x : Vector4.zero) : Vector4.zero;
        public Vector4 GetVector(int nameID) => GetVector(Shader.NameOf(nameID));
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.NameOf(nameID), value);
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int nameID) => GetTexture(Shader.NameOf(nameID));
        public void SetMatrix(string name, Matrix4x4 value) => m_Values[name] = value;
        public Matrix4x4 GetMatrix(string name) => Get(name, Matrix4x4.identity);
        public void SetFloatArray(string name, float[] values) => m_Values[name] = (float[])values.Clone();
        public void SetFloatArray(string name, List<float> values) => m_Values[name] = values.ToArray();
        public void SetVectorArray(string name, Vector4[] values) => m_Values[name] = (Vector4[])values.Clone();
        public void SetColorArray(string name, Color[] values) => m_Values[name] = (Color[])values.Clone();
        public void SetTextureOffset(string name, Vector2 value) => m_Values[name + "_ST_offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get(name + "_ST_offset", Vector2.zero);
        public void SetTextureScale(string name, Vector2 value) => m_Values[name + "_ST_scale"] = value;
        public Vector2 GetTextureScale(string name) => Get(name + "_ST_scale", Vector2.one);
        public bool HasProperty(string name) => m_Values.ContainsKey(name) || name == "_Color" || name == "_MainTex" || (shader != null && shader.m_Properties.Contains(name));
        public bool HasProperty(int nameID) => HasProperty(Shader.NameOf(nameID));
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public void SetOverrideTag(string tag, string val) => m_Values["#tag:" + tag] = val;
        public string GetTag(string tag, bool searchFallbacks) => Get<string>("#tag:" + tag, "");
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat.m_Values) m_Values[kv.Key] = kv.Value; }
        public void SetPass(int pass) { }
    }

    [Flags] public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public TextureWrapMode wrapModeU { get => wrapMode; set => wrapMode = value; }
        public TextureWrapMode wrapModeV { get => wrapMode; set => wrapMode = value; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public virtual int mipmapCount => 1;
        public Vector2 texelSize => new Vector2(m_Width > 0 ? 1f / m_Width : 0f, m_Height > 0 ? 1f / m_Height : 0f);
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private byte[] m_EncodedData;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public bool isReadable => true;
        public static Texture2D whiteTexture => MakeFilled(Color.white);
        public static Texture2D blackTexture => MakeFilled(Color.black);
        public static Texture2D grayTexture => MakeFilled(Color.gray);
        public static Texture2D normalTexture => MakeFilled(new Color(0.5f, 0.5f, 1f, 0.5f));
        private static Texture2D MakeFilled(Color c)
        {
            var t = new Texture2D(4, 4);
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            return t;
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Resize(width, height); format = textureFormat; m_MipChain = mipChain; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(0, width); m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
            return true;
        }
        public bool Reinitialize(int width, int height) => Resize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, m_Width - 1) : ((x % m_Width) + m_Width) % m_Width;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, m_Height - 1) : ((y % m_Height) + m_Height) % m_Height;
            return m_Pixels[y * m_Width + x];
        }
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.LerpUnclamped(a, b, fy);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors == null) return;
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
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
        public void Compress(bool highQuality) { }
        public byte[] GetRawTextureData()
        {
            var r = new byte[m_Pixels.Length * 4];
            for (int i = 0; i < m_Pixels.Length; i++) { Color32 c = m_Pixels[i]; r[i * 4] = c.r; r[i * 4 + 1] = c.g; r[i * 4 + 2] = c.b; r[i * 4 + 3] = c.a; }
            return r;
        }
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < m_Pixels.Length && i * 4 + 3 < data.Length; i++) m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        // Reads the size from a PNG or JPEG header and keeps the bytes; pixels are left blank (white).
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || !ImageSize(data, out int w, out int h)) return false;
            m_EncodedData = (byte[])data.Clone();
            Resize(w, h);
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.white;
            return true;
        }
        public byte[] EncodedData => m_EncodedData;
        public byte[] EncodeToPNG() => m_EncodedData ?? new byte[0];
        public byte[] EncodeToJPG() => m_EncodedData ?? new byte[0];
        public byte[] EncodeToJPG(int quality) => EncodeToJPG();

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
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public UnityEngine.Rendering.TextureDimension dimension { get; set; } = UnityEngine.Rendering.TextureDimension.Tex2D;
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public int antiAliasing { get; set; } = 1;
        public bool isCubemap { get; set; }
        public int volumeDepth { get; set; } = 1;
        private bool m_Created;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.depth = depth; this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() => m_Created;
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
            => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            var s = Create(texture, rect, pivot, pixelsPerUnit);
            s.border = border;
            return s;
        }
    }
}

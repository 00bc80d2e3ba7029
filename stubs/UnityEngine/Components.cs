// Stand-in for Unity's UnityEngine: scene components kept, not drawn (Mesh, renderers, Camera with real projection, Light, probes, particles, physics raycasts, XR off).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_UV = new Vector2[0], m_UV2 = new Vector2[0], m_UV3 = new Vector2[0], m_UV4 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private readonly List<int[]> m_Indices = new List<int[]> { new int[0] };
        private readonly List<MeshTopology> m_Topology = new List<MeshTopology> { MeshTopology.Triangles };
        private Bounds m_Bounds;

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;
        public bool isReadable => true;
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount
        {
            get => m_Indices.Count;
            set
            {
                while (m_Indices.Count < value) { m_Indices.Add(new int[0]); m_Topology.Add(MeshTopology.Triangles); }
                while (m_Indices.Count > Math.Max(1, value)) { m_Indices.RemoveAt(m_Indices.Count - 1); m_Topology.RemoveAt(m_Topology.Count - 1); }
            }
        }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv2 { get => (Vector2[])m_UV2.Clone(); set => m_UV2 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv3 { get => (Vector2[])m_UV3.Clone(); set => m_UV3 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv4 { get => (Vector2[])m_UV4.Clone(); set => m_UV4 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])(value ?? new Color[0]).Clone(); }
        public Color32[] colors32
        {
            get { var r = new Color32[m_Colors.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Colors[i]; return r; }
            set { m_Colors = new Color[value?.Length ?? 0]; for (int i = 0; i < m_Colors.Length; i++) m_Colors[i] = value[i]; }
        }
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < m_Indices.Count; i++) if (m_Topology[i] == MeshTopology.Triangles) all.AddRange(m_Indices[i]);
                return all.ToArray();
            }
            set { subMeshCount = 1; m_Indices[0] = (int[])(value ?? new int[0]).Clone(); m_Topology[0] = MeshTopology.Triangles; RecalculateBounds(); }
        }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_UV3 = new Vector2[0]; m_UV4 = new Vector2[0]; m_Colors = new Color[0];
            m_Indices.Clear(); m_Indices.Add(new int[0]); m_Topology.Clear(); m_Topology.Add(MeshTopology.Triangles);
            m_Bounds = default;
        }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetNormals(Vector3[] inNormals) => normals = inNormals;
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();
        public void SetColors(Color[] inColors) => colors = inColors;
        public void SetUVs(int channel, List<Vector2> uvs) => SetUVs(channel, uvs.ToArray());
        public void SetUVs(int channel, Vector2[] uvs)
        {
            switch (channel) { case 0: uv = uvs; break; case 1: uv2 = uvs; break; case 2: uv3 = uvs; break; default: uv4 = uvs; break; }
        }
        public void SetTriangles(int[] tris, int submesh) => SetIndices(tris, MeshTopology.Triangles, submesh);
        public void SetTriangles(List<int> tris, int submesh) => SetIndices(tris.ToArray(), MeshTopology.Triangles, submesh);
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds) => SetIndices(tris, MeshTopology.Triangles, submesh, calculateBounds);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh) => SetIndices(indices.ToArray(), topology, submesh, true);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            m_Indices[submesh] = (int[])indices.Clone();
            m_Topology[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }
        public int[] GetIndices(int submesh) => (int[])m_Indices[submesh].Clone();
        public int[] GetTriangles(int submesh) => (int[])m_Indices[submesh].Clone();
        public MeshTopology GetTopology(int submesh) => m_Topology[submesh];
        public void GetVertices(List<Vector3> list) { list.Clear(); list.AddRange(m_Vertices); }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_Indices.Count; s++)
            {
                if (m_Topology[s] != MeshTopology.Triangles) continue;
                var idx = m_Indices[s];
                for (int i = 0; i + 2 < idx.Length; i += 3)
                {
                    Vector3 a = m_Vertices[idx[i]], b = m_Vertices[idx[i + 1]], c = m_Vertices[idx[i + 2]];
                    Vector3 fn = Vector3.Cross(b - a, c - a);
                    n[idx[i]] += fn; n[idx[i + 1]] += fn; n[idx[i + 2]] += fn;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void RecalculateTangents() { m_Tangents = new Vector4[m_Vertices.Length]; }
        public void MarkDynamic() { }
        public void Optimize() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Instanced = true; }
                else if (!m_Instanced) { m_Mesh = (Mesh)Object.Instantiate(m_Mesh); m_Instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool m_Instanced;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int lightmapIndex { get; set; } = -1;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public bool allowOcclusionWhenDynamic { get; set; } = true;

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])(value ?? new Material[0]).Clone(); }
        public Material material
        {
            get { InstanceMaterials(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { InstanceMaterials(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; }
        }
        private void InstanceMaterials()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }

        public virtual Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) return WorldBounds(transform, mf.sharedMesh.bounds);
                return new Bounds(transform.position, Vector3.zero);
            }
        }
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            var b = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties; }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (m_Block != null) dest.CopyFrom(m_Block); }
        private MaterialPropertyBlock m_Block;
    }


    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public Color GetColor(string name) => m_Values.TryGetValue(name, out var v) && v is Color c ? c : Color.clear;
        public void Clear() => m_Values.Clear();
        public bool isEmpty => m_Values.Count == 0;
        internal void CopyFrom(MaterialPropertyBlock o) { m_Values.Clear(); foreach (var kv in o.m_Values) m_Values[kv.Key] = kv.Value; }
    }

    public class MeshRenderer : Renderer { public Mesh additionalVertexStreams { get; set; } }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0, 1, 1);
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) => m_Positions = (Vector3[])positions.Clone();
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetVertexCount(int count) => positionCount = count;
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public bool emitting { get; set; } = true;
        public Gradient colorGradient { get; set; } = new Gradient();
        public void Clear() { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        public int targetDisplay { get; set; }
        public float stereoSeparation { get; set; } = 0.022f;
        private Matrix4x4? m_Projection;

        private float m_Aspect = -1f;
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Math.Max(1, pixelHeight); set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = -1f;

        public int pixelWidth => (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width));
        public int pixelHeight => (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height));
        public Rect pixelRect => new Rect(rect.x * (targetTexture != null ? targetTexture.width : Screen.width), rect.y * (targetTexture != null ? targetTexture.height : Screen.height), pixelWidth, pixelHeight);

        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled) list.Add(c);
                return list.ToArray();
            }
        }
        public static int allCamerasCount => allCameras.Length;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => m_Projection = value;
        }
        public void ResetProjectionMatrix() => m_Projection = null;
        // Camera space looks down -Z (OpenGL convention), like Unity.
        public Matrix4x4 worldToCameraMatrix
        {
            get => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            set { }
        }
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
            float w = clip.w != 0f ? clip.w : 1e-7f;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect pr = pixelRect;
            return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // position.z is the distance in front of the camera
            float ndcX = position.x * 2f - 1f, ndcY = position.y * 2f - 1f;
            Matrix4x4 invProj = projectionMatrix.inverse;
            Vector3 near = invProj.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
            Vector3 cam;
            if (orthographic) cam = new Vector3(near.x, near.y, -position.z);
            else
            {
                Vector3 dir = near / -near.z; // at camera-space depth 1
                cam = dir * position.z;
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(cam);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public void Render() { }
        public bool RenderToCubemap(Cubemap cubemap) => true;
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask = 63) => true;
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; cullingMask = other.cullingMask;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; depth = other.depth; rect = other.rect;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public Flare flare { get; set; }
    }

    public class Flare : Object { }

    public class ReflectionProbe : Behaviour
    {
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public ReflectionProbeRefreshMode refreshMode { get; set; } = ReflectionProbeRefreshMode.OnAwake;
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; }
        public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
        public int resolution { get; set; } = 128;
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; }
        public float intensity { get; set; } = 1f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public int importance { get; set; } = 1;
        public bool boxProjection { get; set; }
        public bool hdr { get; set; } = true;
        public Color backgroundColor { get; set; }
        public Texture customBakedTexture { get; set; }
        public Texture bakedTexture { get; set; }
        public Texture texture => customBakedTexture ?? bakedTexture;
        public Bounds bounds => new Bounds(transform.position + center, size);
        private int m_RenderId;
        public int RenderProbe() => ++m_RenderId;
        public int RenderProbe(RenderTexture targetTexture) => ++m_RenderId;
        public bool IsFinishedRendering(int renderId) => true;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color ambientSkyColor { get => ambientLight; set => ambientLight = value; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
        public static int reflectionBounces { get; set; } = 1;
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int defaultReflectionResolution { get; set; } = 128;
        public static Texture customReflection { get; set; }
        public static float haloStrength { get; set; }
        public static float flareStrength { get; set; } = 1f;
    }

    public static class QualitySettings
    {
        private static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int s_Level = 3;
        public static string[] names => (string[])s_Names.Clone();
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
        public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(s_Level + 1);
        public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(s_Level - 1);
        public static float shadowDistance { get; set; } = 150f;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static int shadowCascades { get; set; } = 4;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static int globalTextureMipmapLimit { get => masterTextureLimit; set => masterTextureLimit = value; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        public static bool softParticles { get; set; }
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static bool billboardsFaceCameraPosition { get; set; }
        public static ColorSpace activeColorSpace => ColorSpace.Linear;
        public static ColorSpace desiredColorSpace => ColorSpace.Linear;
    }

    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

    // ---- layers and physics ----
    public struct LayerMask
    {
        // the project's layer names (Unity's TagManager): the built-in ones; the host names the user layers 8..31
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public static void SetLayerName(int layer, string layerName) { s_Names[layer] = layerName ?? ""; }
        private int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Vector2 textureCoord => Vector2.zero;
        public int triangleIndex => -1;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public PhysicMaterial material { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        // Ray against this collider in world space; false when missed.
        internal virtual bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit) { hit = default; return false; }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => RaycastWorld(ray, maxDistance, out hitInfo);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        // Box in local space of the transform: transform the ray into local space, hit, then back.
        internal bool RaycastLocalBox(Ray ray, float maxDistance, Vector3 center, Vector3 size, out RaycastHit hit)
        {
            hit = default;
            Matrix4x4 w2l = transform.worldToLocalMatrix, l2w = transform.localToWorldMatrix;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin);
            Vector3 d = w2l.MultiplyVector(ray.direction);
            var b = new Bounds(center, size);
            float dl = d.magnitude;
            if (dl < 1e-12f) return false;
            var lr = new Ray(o, d);
            if (!b.IntersectRay(lr, out float t)) return false;
            Vector3 lp = lr.GetPoint(t);
            Vector3 wp = l2w.MultiplyPoint3x4(lp);
            float dist = Vector3.Distance(ray.origin, wp);
            if (dist > maxDistance) return false;
            Vector3 rel = lp - center, ext = size * 0.5f;
            Vector3 ln = Vector3.zero;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float diff = Mathf.Abs(Mathf.Abs(rel[i]) - ext[i]);
                if (diff < best) { best = diff; ln = Vector3.zero; ln[i] = Mathf.Sign(rel[i]); }
            }
            hit = new RaycastHit { point = wp, distance = dist, collider = this, normal = l2w.inverse.transpose.MultiplyVector(ln).normalized };
            return true;
        }
    }

    public class PhysicMaterial : Object { public float bounciness { get; set; } public float dynamicFriction { get; set; } public float staticFriction { get; set; } }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        private float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); } }
        internal override bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float sq = Mathf.Sqrt(disc);
            float t = -b - sq;
            if (t < 0f) t = -b + sq;
            if (t < 0f || t > maxDistance) return false;
            if (cc < 0f) t = 0f; // origin inside: Unity reports no hit for inside; keep distance 0
            Vector3 p = ray.GetPoint(t);
            hit = new RaycastHit { point = p, distance = t, collider = this, normal = (p - c).normalized };
            return cc >= 0f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Renderer.WorldBounds(transform, new Bounds(center, size));
        internal override bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit) => RaycastLocalBox(ray, maxDistance, center, size, out hit);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        private Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : (GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? new Bounds());
        public override Bounds bounds => Renderer.WorldBounds(transform, LocalBounds);
        internal override bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit)
        {
            var b = LocalBounds;
            return RaycastLocalBox(ray, maxDistance, b.center, b.size, out hit);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int IgnoreRaycastLayer = 4;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        private static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

        public static void SyncTransforms() { }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) s_Ignored.Add(key); else s_Ignored.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_Ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) continue;
                if (c.RaycastWorld(ray, maxDistance, out var h)) hits.Add(h);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, q);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask, q);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, q);
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            int n = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, n);
            return n;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius) list.Add(c);
            return list.ToArray();
        }
    }

    // ---- particles ----
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

    public struct ParticleSystemMinMaxCurve
    {
        public float constant { get; set; }
        public float constantMin { get; set; }
        public float constantMax { get; set; }
        public ParticleSystemMinMaxCurve(float constant) { this.constant = constant; constantMin = constant; constantMax = constant; }
        public static implicit operator ParticleSystemMinMaxCurve(float constant) => new ParticleSystemMinMaxCurve(constant);
    }

    public struct ParticleSystemMinMaxGradient
    {
        public Color color { get; set; }
        public Gradient gradient { get; set; }
        public ParticleSystemMinMaxGradient(Color color) { this.color = color; gradient = null; }
        public ParticleSystemMinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
        public static implicit operator ParticleSystemMinMaxGradient(Color color) => new ParticleSystemMinMaxGradient(color);
        public static implicit operator ParticleSystemMinMaxGradient(Gradient gradient) => new ParticleSystemMinMaxGradient(gradient);
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
            public Vector3 rotation3D { get; set; }
            public float startSize { get; set; }
            public Vector3 startSize3D { get; set; }
            public Color32 startColor { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public uint randomSeed { get; set; }
            public Color32 GetCurrentColor(ParticleSystem system) => startColor;
            public float GetCurrentSize(ParticleSystem system) => startSize;
        }

        internal sealed class State
        {
            public bool loop = true, playOnAwake = true, colorOverLifetimeEnabled, emissionEnabled = true;
            public float duration = 5f, startLifetime = 5f, startSize = 1f, startSpeed = 5f, startRotation, gravityModifier, simulationSpeed = 1f, rateOverTime = 10f;
            public int maxParticles = 1000;
            public Color startColor = Color.white;
            public ParticleSystemMinMaxGradient colorOverLifetime = new ParticleSystemMinMaxGradient(Color.white);
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
        }
        internal readonly State m_State = new State();
        private Particle[] m_Particles = new Particle[0];
        private bool m_Playing, m_Paused;

        public struct MainModule
        {
            internal State s;
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public float duration { get => s.duration; set => s.duration = value; }
            public ParticleSystemMinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value.constant; }
            public ParticleSystemMinMaxCurve startSize { get => s.startSize; set => s.startSize = value.constant; }
            public ParticleSystemMinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value.constant; }
            public ParticleSystemMinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value.constant; }
            public ParticleSystemMinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value.constant; }
            public ParticleSystemMinMaxGradient startColor { get => s.startColor; set => s.startColor = value.color; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => s.scalingMode; set => s.scalingMode = value; }
        }
        public struct EmissionModule
        {
            internal State s;
            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public ParticleSystemMinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value.constant; }
        }
        public struct ColorOverLifetimeModule
        {
            internal State s;
            public bool enabled { get => s.colorOverLifetimeEnabled; set => s.colorOverLifetimeEnabled = value; }
            public ParticleSystemMinMaxGradient color { get => s.colorOverLifetime; set => s.colorOverLifetime = value; }
        }

        public MainModule main => new MainModule { s = m_State };
        public EmissionModule emission => new EmissionModule { s = m_State };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { s = m_State };
        public int particleCount => m_Particles.Length;
        public bool isPlaying => m_Playing;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing && !m_Paused;
        public bool isEmitting => m_Playing;
        public float time { get; set; }

        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) foreach (var c in ChildSystems()) c.Play(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            m_Playing = false; m_Paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_Particles = new Particle[0];
            if (withChildren) foreach (var c in ChildSystems()) c.Stop(false, stopBehavior);
        }
        public void Pause(bool withChildren = true) { m_Paused = true; m_Playing = false; }
        public void Clear(bool withChildren = true) { m_Particles = new Particle[0]; }
        public bool IsAlive(bool withChildren = true) => m_Playing || m_Particles.Length > 0;
        public void Simulate(float t, bool withChildren = true, bool restart = true) { time = t; }
        public void Emit(int count)
        {
            var list = new List<Particle>(m_Particles);
            for (int i = 0; i < count && list.Count < m_State.maxParticles; i++)
                list.Add(new Particle { position = Vector3.zero, startSize = m_State.startSize, startColor = m_State.startColor, startLifetime = m_State.startLifetime, remainingLifetime = m_State.startLifetime });
            m_Particles = list.ToArray();
        }
        public void SetParticles(Particle[] particles) => SetParticles(particles, particles?.Length ?? 0);
        public void SetParticles(Particle[] particles, int size)
        {
            size = Math.Min(size, Math.Min(particles?.Length ?? 0, m_State.maxParticles));
            m_Particles = new Particle[Math.Max(0, size)];
            if (size > 0) Array.Copy(particles, m_Particles, size);
        }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, n);
            return n;
        }
        private IEnumerable<ParticleSystem> ChildSystems()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(ps, this)) yield return ps;
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float maxParticleSize { get; set; } = 0.5f;
        public float minParticleSize { get; set; }
        public Mesh mesh { get; set; }
    }
}

namespace UnityEngine.XR
{
    // No headset is present: the VR edition runs in its non-VR mode.
    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static bool isDeviceActive => false;
        public static string loadedDeviceName => "";
        public static string[] supportedDevices => new string[0];
        public static float eyeTextureResolutionScale { get; set; } = 1f;
        public static float renderViewportScale { get; set; } = 1f;
        public static int eyeTextureWidth => 0;
        public static int eyeTextureHeight => 0;
        public static bool showDeviceView { get; set; } = true;
        public static void LoadDeviceByName(string deviceName) { }
        public static void LoadDeviceByName(string[] prioritizedDeviceNameList) { }
    }

    public enum XRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5, GameController = 6, TrackingReference = 7, HardwareTracker = 8 }

    public static class InputTracking
    {
        public static Vector3 GetLocalPosition(XRNode node) => Vector3.zero;
        public static Quaternion GetLocalRotation(XRNode node) => Quaternion.identity;
        public static void Recenter() { }
        public static bool disablePositionalTracking { get; set; }
    }

    public static class XRDevice
    {
        public static bool isPresent => false;
        public static string model => "";
        public static float refreshRate => 0f;
    }
}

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
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            set { m_Triangles = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); }
        }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_Triangles = new int[0];
            m_Bounds = default;
        }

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
            var idx = m_Triangles;
            for (int i = 0; i + 2 < idx.Length; i += 3)
            {
                Vector3 a = m_Vertices[idx[i]], b = m_Vertices[idx[i + 1]], c = m_Vertices[idx[i + 2]];
                Vector3 fn = Vector3.Cross(b - a, c - a);
                n[idx[i]] += fn; n[idx[i + 1]] += fn; n[idx[i + 2]] += fn;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void MarkDynamic() { }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool m_Instanced;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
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
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            var b = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool useOcclusionCulling { get; set; } = true;
        private Matrix4x4? m_Projection;

        private float m_Aspect = -1f;
        public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Math.Max(1, pixelHeight); set => m_Aspect = value; }

        private int pixelWidth => (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width));
        private int pixelHeight => (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height));
        private Rect pixelRect => new Rect(rect.x * (targetTexture != null ? targetTexture.width : Screen.width), rect.y * (targetTexture != null ? targetTexture.height : Screen.height), pixelWidth, pixelHeight);

        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var c in Object.FindObjectsOfType<Camera>()) if (c.enabled) list.Add(c);
                return list.ToArray();
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => m_Projection = value;
        }
        public void ResetProjectionMatrix() => m_Projection = null;
        // Camera space looks down -Z (OpenGL convention), like Unity.
        public Matrix4x4 worldToCameraMatrix
        {
            get => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            // The assigned matrix is dropped, and the getter keeps deriving the view from the
            // transform. Unity uses a set matrix until ResetWorldToCameraMatrix is called.
            set { }
        }
        private Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        private Vector3 WorldToViewportPoint(Vector3 position)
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
        private Vector3 ViewportToWorldPoint(Vector3 position)
        {
            // position.z is the distance in front of the camera
            float ndcX = position.x * 2f - 1f, ndcY = position.y * 2f - 1f;
            Matrix4x4 invProj = projectionMatrix.inverse;
            Vector3 near = invProj.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
            Vector3 dir = near / -near.z; // at camera-space depth 1
            return cameraToWorldMatrix.MultiplyPoint3x4(dir * position.z);
        }
        private Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        private Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera at once, into targetTexture when
        /// one is set.
        /// </summary>
        public void Render() { }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;
        public int cullingMask { get; set; } = -1;
    }

    public class ReflectionProbe : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public Texture customBakedTexture { get; set; }
        private int m_RenderId;
        /// <summary>
        /// No probe is drawn: each call only hands out the next id, and IsFinishedRendering reports
        /// true for every id. Unity renders the probe and reports whether that id is done.
        /// </summary>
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
        public static float ambientIntensity { get; set; } = 1f;
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        private static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int s_Level = 3;
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => SetQualityLevel(index);
        public static float shadowDistance { get; set; } = 150f;
    }

    // ---- layers and physics ----
    public struct LayerMask
    {
        // the project's layer names (Unity's TagManager): the built-in ones; the host names the user layers 8..31
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public static void SetLayerName(int layer, string layerName) { s_Names[layer] = layerName ?? ""; }
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] : "";
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        // Ray against this collider in world space; false when missed.
        internal virtual bool RaycastWorld(Ray ray, float maxDistance, out RaycastHit hit) { hit = default; return false; }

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
            hit = new RaycastHit { distance = dist, collider = this };
            return true;
        }
    }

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
            hit = new RaycastHit { distance = t, collider = this };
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

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~4;
        private static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

        /// <summary>
        /// Empty, because raycasts here read each collider's transform at the moment of the cast,
        /// so there is nothing to push ahead of time as Unity does.
        /// </summary>
        public static void SyncTransforms() { }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) s_Ignored.Add(key); else s_Ignored.Remove(key);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.RaycastWorld(ray, maxDistance, out var h)) hits.Add(h);
            }
            // Hits come back nearest first, whereas Unity's RaycastAll returns them in no set
            // order.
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
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
    }

    // ---- particles ----
    public struct ParticleSystemMinMaxGradient
    {
        public Gradient gradient { get; set; }
        public ParticleSystemMinMaxGradient(Gradient gradient) { this.gradient = gradient; }
        public static implicit operator ParticleSystemMinMaxGradient(Gradient gradient) => new ParticleSystemMinMaxGradient(gradient);
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        internal sealed class State
        {
            public int maxParticles = 1000;
            public ParticleSystemMinMaxGradient colorOverLifetime;
        }
        internal readonly State m_State = new State();
        private Particle[] m_Particles = new Particle[0];
        private bool m_Playing, m_Paused;

        public struct MainModule
        {
            internal State s;
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
        }
        public struct ColorOverLifetimeModule
        {
            internal State s;
            public ParticleSystemMinMaxGradient color { get => s.colorOverLifetime; set => s.colorOverLifetime = value; }
        }

        public MainModule main => new MainModule { s = m_State };
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { s = m_State };
        public float time { get; set; }

        public void Play() => Play(true);
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) foreach (var c in ChildSystems()) c.Play(false); }
        /// <summary>
        /// withChildren is ignored, so child systems keep playing. Unity also pauses them when it
        /// is true, which is the default.
        /// </summary>
        public void Pause(bool withChildren = true) { m_Paused = true; m_Playing = false; }
        /// <summary>
        /// Only time is set: no particles advance, and withChildren and restart are ignored. Unity
        /// runs the system forward by t seconds.
        /// </summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true) { time = t; }
        public void SetParticles(Particle[] particles, int size)
        {
            size = Math.Min(size, Math.Min(particles?.Length ?? 0, m_State.maxParticles));
            m_Particles = new Particle[Math.Max(0, size)];
            if (size > 0) Array.Copy(particles, m_Particles, size);
        }
        private IEnumerable<ParticleSystem> ChildSystems()
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(ps, this)) yield return ps;
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}

namespace UnityEngine.XR
{
    // No headset is present: the VR edition runs in its non-VR mode.
    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static string loadedDeviceName => "";
        public static string[] supportedDevices => new string[0];
        public static int eyeTextureWidth => 0;
        public static int eyeTextureHeight => 0;
        /// <summary>
        /// Loads nothing, so loadedDeviceName stays empty. Unity loads the named device at the end
        /// of the frame.
        /// </summary>
        public static void LoadDeviceByName(string deviceName) { }
    }

    public enum XRNode { CenterEye = 2, Head = 3 }

    public static class InputTracking
    {
        public static Quaternion GetLocalRotation(XRNode node) => Quaternion.identity;
        public static bool disablePositionalTracking { get; set; }
    }
}

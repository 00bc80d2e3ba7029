/*
 * Draws a point-like object as a small square quad whose scale grows with distance, so it keeps
 * about the same size on screen. Two shared meshes are built once and reused by every instance: a
 * plain quad, and sixteen copies of it, each mapped to one cell of a 4×4 texture grid. The added
 * ModelParticleMagnitude component sizes the quad from an absolute magnitude, a distance and the
 * field of view instead. It also picks a grid cell from the brightness, and falls back to the
 * plain sizing when the magnitude is NaN.
 */
using System;
using UnityEngine;

namespace DrariFen
{
    public class ModelParticle : MonoBehaviour
    {
        public enum TextureType
        {
            Single,
            /// <summary>
            /// Grid4x4 picks one of sixteen texture cells by brightness; Single uses the whole
            /// texture.
            /// </summary>
            Grid4x4,
        }

        public TextureType textureType;

        public class QuadMeshData
        {
            public Mesh mesh;

            public QuadMeshData()
            {
                // The array named _Normals holds the four vertex positions: a unit quad centred on
                // the origin in the XY plane.
                Vector3[] _Normals   = new Vector3[4];
                int[]    _Triangles  = new int[6];
                Vector2[] _Uvs       = new Vector2[4];

                _Triangles[0 * 3 + 0] = 2; _Triangles[0 * 3 + 1] = 3; _Triangles[0 * 3 + 2] = 1;
                _Triangles[1 * 3 + 0] = 2; _Triangles[1 * 3 + 1] = 1; _Triangles[1 * 3 + 2] = 0;

                _Normals[0] = new Vector3(-0.5f, -0.5f);
                _Normals[1] = new Vector3( 0.5f, -0.5f);
                _Normals[2] = new Vector3(-0.5f,  0.5f);
                _Normals[3] = new Vector3( 0.5f,  0.5f);

                _Uvs[0] = new Vector2(0.0f, 1.0f);
                _Uvs[1] = new Vector2(0.0f, 0);
                _Uvs[2] = new Vector2(1.0f, 1.0f);
                _Uvs[3] = new Vector2(1.0f, 0);

                mesh           = new Mesh();
                mesh.name      = "QuadMesh";
                mesh.vertices  = _Normals;
                mesh.triangles = _Triangles;
                mesh.uv        = _Uvs;
                // The bounds match the quad's 1×1 extent.
                mesh.bounds    = new Bounds(Vector3.zero, new Vector3(1f, 1f));
            }
        }

        public class QuadMeshUVs4x4Data
        {
            public Mesh[] meshUVs;

            public QuadMeshUVs4x4Data()
            {
                // Cell cc uses column cc % 4 and row cc / 4; for example, 6 maps to u 0.5–0.75 and
                // v 0.25–0.5.
                meshUVs   = new Mesh[16];

                for(int cc = 0; cc < 16; cc++)
                {
                    int gx = cc % 4;
                    int gy = cc / 4;
                    Mesh mesh = new Mesh();
                    mesh.name      = "QuadMeshBrightness"+cc;
                    // The positions, triangles and bounds are copied from the shared quad, so
                    // reading this first creates QuadMesh.
                    mesh.vertices  = ModelParticle.QuadMesh.mesh.vertices;
                    mesh.triangles = ModelParticle.QuadMesh.mesh.triangles;
                    mesh.uv        = new Vector2[]{
                        new Vector2((gx + 0) * 0.25f, (gy + 1) * 0.25f),
                        new Vector2(gx * 0.25f, gy * 0.25f),
                        new Vector2((gx + 1) * 0.25f, (gy + 1) * 0.25f),
                        new Vector2((gx + 1) * 0.25f, gy * 0.25f),
                    };
                    mesh.bounds    = ModelParticle.QuadMesh.mesh.bounds;

                    meshUVs[cc]    = mesh;
                }
            }

            public Mesh GetMesh(float brightness)
            {
                // A brightness of 1 gives mesh 0, 0 gives 15, and 0.5 gives 7 (7.5 truncated);
                // values outside 0..1 are clamped.
                return meshUVs[(int)(Mathf.Clamp01(1.0f - brightness) * 15f)];
            }
        }

        public const float quadSizeDef = 0.014f;

        /// <summary>
        /// A floor on the quad size, in the same units as quadSizeDef; zero or less turns it off.
        /// </summary>
        public float quadSizeMin = 0f;

        public float scale = 1f;

        public Material material = null;

        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;

        private bool initDone;

        private static QuadMeshData _QuadMesh;
        /// <summary>
        /// Created on first access and shared by every particle.
        /// </summary>
        public static QuadMeshData QuadMesh
        {
            get
            {
                if (_QuadMesh == null)
                    _QuadMesh = new QuadMeshData();

                return _QuadMesh;
            }
        }

        private static QuadMeshUVs4x4Data _QuadMeshUVs4x4;
        public static QuadMeshUVs4x4Data QuadMeshUVs4x4
        {
            get
            {
                if (_QuadMeshUVs4x4 == null)
                    _QuadMeshUVs4x4 = new QuadMeshUVs4x4Data();

                return _QuadMeshUVs4x4;
            }
        }

        private void Init()
        {
            // Runs once: it finds or adds the mesh components and assigns the starting mesh and
            // the material.
            if(initDone)
            {
                return;
            }

            initDone = true;

            meshFilter   = GetComponent<MeshFilter>();
            if(meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            meshRenderer = GetComponent<MeshRenderer>();
            if(meshRenderer == null)
            {
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
            }

            switch(textureType)
            {
                case TextureType.Single:
                    meshFilter.sharedMesh = QuadMesh.mesh;
                    break;
                case TextureType.Grid4x4:
                    // Grid4x4 starts at cell 0, the brightest.
                    meshFilter.sharedMesh = QuadMeshUVs4x4.meshUVs[0];
                    break;
            }

            meshRenderer.sharedMaterial = material;
        }

        public void FinalizeTransform(View view)
        {
            Init();

            switch(textureType)
            {
                case TextureType.Single:
                    // The mesh is set again on each call, so a Grid4x4 particle goes back to cell
                    // 0 here.
                    meshFilter.sharedMesh = QuadMesh.mesh;
                    break;
                case TextureType.Grid4x4:
                    meshFilter.sharedMesh = QuadMeshUVs4x4.meshUVs[0];
                    break;
            }

            // Distance from the world origin; the scale is linear in it, so the on-screen size
            // stays about the same.
            float _Magnitude     = transform.position.magnitude;
            // For example, at a distance of 100 with particleDPIScale 1, this is 200·tan60.
            float pixelsPerWorld = view.particleDPIScale * 2.0f * View.Camera.tan60 * _Magnitude;
            float quadScale      = quadSizeDef * pixelsPerWorld * this.scale;

            if (quadSizeMin > 0)
            {
                float minQuadScale = quadSizeMin * pixelsPerWorld;
                if (quadScale < minQuadScale)
                {
                    quadScale = minQuadScale;
                }
            }

            // The rotation is reset to identity on each call.
            transform.localScale = quadScale * Vector3.one;
            transform.rotation   = Quaternion.identity;
        }

        //-------------------------------------------------------------------------------

        private ModelParticleMagnitude _magnitude;

        /// <summary>
        /// The first access adds the component and initialises it, so callers use it through this
        /// property.
        /// </summary>
        public ModelParticleMagnitude magnitude
        {
            get
            {
                if (_magnitude == null)
                {
                    _magnitude = gameObject.AddComponent<ModelParticleMagnitude>();
                    _magnitude.Init();
                }
                return _magnitude;
            }
        }

        [RequireComponent(typeof(ModelParticle))]
        public class ModelParticleMagnitude : MonoBehaviour
        {
            /// <summary>
            /// NaN here makes FinalizeTransform use the plain distance-based sizing.
            /// </summary>
            public float absMag;

            /// <summary>
            /// Lowest brightness for cell selection; it is clamped to 0..1 and written back on each
            /// update.
            /// </summary>
            public float minBrightness;

            private ModelParticle modelParticle;

            private MeshFilter meshFilter;
            private MeshRenderer meshRenderer;

            public const float AppMagMinScale = 0.3f;
            public const float AppMagDefScale = 1f;
            public const float AppMagDelScale = AppMagDefScale - AppMagMinScale;

            /// <summary>
            /// Together these map apparent magnitude to a magnify factor: (−m − (−7)) / 8, so 7
            /// gives 0, 3 gives 0.5 and −1 gives 1, with no upper limit.
            /// </summary>
            public const float AppMagInvMin   = -7.0f;
            public const float AppMagInvDel   = 8.0f;

            private bool initDone;
            public void Init()
            {
                if(initDone)
                {
                    return;
                }

                initDone = true;

                modelParticle   = GetComponent<ModelParticle>();

                meshFilter      = GetComponent<MeshFilter>();
                if(meshFilter == null)
                {
                    meshFilter  = gameObject.AddComponent<MeshFilter>();
                }

                meshRenderer    = GetComponent<MeshRenderer>();
                if(meshRenderer == null)
                {
                    meshRenderer    = gameObject.AddComponent<MeshRenderer>();
                }

                // The material comes from the ModelParticle on the same object, so that component
                // must be set up first.
                meshRenderer.sharedMaterial = modelParticle.material;
            }

            public void FinalizeTransform(View view, MDist distance, int space)
            {
                if(float.IsNaN(absMag))
                {
                    modelParticle.FinalizeTransform(view);
                    return;
                }

                float _Magnitude     = distance.GetSize(16);
                // Scales the distance by 10^(16 − space): space 16 leaves it unchanged, space 14
                // multiplies it by 100.
                float _R             = _Magnitude * Mathf.Pow(10.0f, 16 - space);
                // A field of view of 10 gives 1, 35 gives 0.5 and 60 or more gives 0.
                float _fovFactor     = Mathf.Clamp01(1f - ((view.camera.fov - 10.0f) / (60.0f - 10.0f)));
                float _AppMag        = Stars.StarsData.ComputeApparentMagnitudeFromDistanceSpace16(absMag, _Magnitude);
                float _Magnify       = Mathf.Max(0, (-_AppMag - AppMagInvMin) / AppMagInvDel);

                switch(modelParticle.textureType)
                {
                    case TextureType.Single:
                        meshFilter.sharedMesh = QuadMesh.mesh;
                        break;
                    case TextureType.Grid4x4:
                        // This equals 4 raised to _fovFactor: 1 at a wide field of view and 4 at
                        // 10 degrees, so a narrow view brightens the cell choice.
                        float bexp = Mathf.Exp (Mathf.Lerp (Mathf.Log (1), Mathf.Log (4), _fovFactor));
                        float br0 = Mathf.Clamp01 (_Magnify * bexp);
                        minBrightness = Mathf.Clamp01 (minBrightness);
                        if (br0 < minBrightness) {
                            br0 = minBrightness;
                        }
                        meshFilter.sharedMesh = QuadMeshUVs4x4.GetMesh(br0);
                        break;
                }

                float pixelsPerWorld = view.particleDPIScale * 2.0f * View.Camera.tan60 * _R;
                float _FOVFactor     = 1.0f - _fovFactor;
                float quadScale      = quadSizeDef * pixelsPerWorld;

                // The size factor runs from 0.3 (no magnify, or a field of view of 60) up to 1
                // when _Magnify·_FOVFactor is 1, and goes above 1 for brighter objects.
                quadScale           *= AppMagMinScale + AppMagDelScale * (_Magnify * _FOVFactor);
                quadScale           *= modelParticle.scale;

                if (modelParticle.quadSizeMin > 0)
                {
                    float minQuadSizeFactor = modelParticle.quadSizeMin * pixelsPerWorld;

                    if (quadScale < minQuadSizeFactor)
                    {
                        quadScale = minQuadSizeFactor;
                    }
                }

                // A NaN scale is only logged; it is still written to the transform below.
                if(float.IsNaN(quadScale))
                {
                    Debug.LogError("quadScale is NaN");
                }

                transform.localScale = quadScale * Vector3.one;
                transform.rotation   = Quaternion.identity;
            }
        }
    }
}

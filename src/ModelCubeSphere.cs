/*
 * Builds and shows a sphere made of cube sides: one child object per side, each given the mesh of
 * the current level of detail from an array indexed by LOD. Create attaches the mesh arrays, makes
 * the side objects and picks a LOD. The arrays are the shared ones from CubeSphereSource.A, or for
 * CustomHeight a set generated from six height maps. The LOD then follows the on-screen size in
 * pixels, and Clear destroys the side objects and any generated meshes. Generation samples a
 * height at each vertex, averages heights and normals where sides meet so the seams close, and
 * pushes vertices outward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen
{
    public class ModelCubeSphere : Model
    {
        /// <summary>
        /// Default uses the shared meshes; CustomHeight builds displaced copies when six height
        /// maps and a nonzero ratio are set, and otherwise falls back to the shared meshes.
        /// </summary>
        public enum MeshType
        {
            Default,
            CustomHeight,
        }

        public MeshType meshType;

        /// <summary>
        /// One child object per entry of the LOD 0 side array, left null where that source side is
        /// null; UpdateLODMesh and EnableSphereMesh skip the null entries.
        /// </summary>
        public GameObject[] sides;
        /// <summary>
        /// Indexed by LOD, each entry holding one mesh per side. It is either the shared source
        /// array or, for CustomHeight, generated copies that ClearMesh destroys.
        /// </summary>
        public CubeMeshSides[] mesh6LODs;
        public Mesh[] mesh1LODs;
        /// <summary>
        /// Stops CreateMesh from building twice and UpdateLODMesh from running before the sides
        /// exist; ClearMesh resets it.
        /// </summary>
        protected bool meshCreated;

        /// <summary>
        /// -1 means no LOD chosen yet; CreateMesh turns it into 3 on the first build, but keeps a
        /// value set earlier through SetLOD.
        /// </summary>
        private int _lod = -1;
        public int lod {
            get {
                return _lod;
            }
        }

        /// <summary>
        /// One grayscale height texture per side, read at each vertex's UV; any count other than
        /// six makes the custom path fall back to the shared meshes.
        /// </summary>
        public Texture2D[] meshHeightMap;
        /// <summary>
        /// Blend from the plain sphere (0) to the full height-map radius (1): with 0.25 and a
        /// normalised height of 1.4, a vertex moves to 1.1 times its radius.
        /// </summary>
        public float        meshHeightRatio = 0.25f;

        //-------------------------------------------------------------------------------
        public override ScreenObject screenObject
        {
            get
            {
                // Re-reads the base value on every access and forces its type to Sphere, keeping
                // the result in _screenObject.
                _screenObject            = base.screenObject;
                _screenObject.type       = ScreenObject.Type.Sphere;
                return _screenObject;
            }
        }
        //-------------------------------------------------------------------------------
        public override void Create()
        {
            // The base setup runs before the side objects are parented under this transform.
            base.Create();

            CreateMesh();
        }
        //-------------------------------------------------------------------------------
        public override void Clear()
        {
            // ClearMesh also calls base.Clear, so this one call tears down both the base state and
            // the mesh objects.
            ClearMesh();
        }
        //-------------------------------------------------------------------------------
        protected virtual void CreateMesh()
        {
            if(meshCreated)
            {
                return;
            }

            meshCreated = true;

            // The shared arrays are attached first; for CustomHeight, mesh6LODs is then replaced
            // by generated meshes unless that path falls back.
            AttachMeshVars();
            switch(meshType)
            {
            case MeshType.Default:
                AttachMeshVars();
                break;
            case MeshType.CustomHeight:
                AttachMeshVarsCustomHeight();
                break;
            }

            // The side count comes from LOD 0, and UpdateLODMesh indexes every other LOD with the
            // same side index, so each LOD needs at least as many sides.
            sides = new GameObject[mesh6LODs[0].sides.Length];

            for(int cc = 0; cc < sides.Length; cc++)
            {
                if (mesh6LODs[0].sides[cc] == null)
                {
                    // skip empty sides
                    continue;
                }

                GameObject side_go = new GameObject();
                side_go.transform.SetParent(this.transform, false);
                side_go.gameObject.layer   = this.gameObject.layer;

                // Names follow the index only: 0 Top, 1 Left, 2 Front, 3 Right, 4 Bottom, 5 Back;
                // higher indices keep the default name.
                switch (cc)
                {
                    case 0: side_go.name = "Side"+cc+"_Top";    break;
                    case 1: side_go.name = "Side"+cc+"_Left";   break;
                    case 2: side_go.name = "Side"+cc+"_Front";  break;
                    case 3: side_go.name = "Side"+cc+"_Right";  break;
                    case 4: side_go.name = "Side"+cc+"_Bottom"; break;
                    case 5: side_go.name = "Side"+cc+"_Back";   break;
                }

                side_go.AddComponent<MeshFilter>();
                var side_go_mflt = side_go.AddComponent<MeshRenderer>();
                side_go_mflt.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                side_go_mflt.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                side_go_mflt.receiveShadows = false;

                sides[cc] = side_go;
            }

            // A LOD chosen through SetLOD before the build is kept; otherwise the build starts at
            // 3.
            if (_lod == -1)
            {
                _lod = 3;
            }
            // Gives each new side its mesh for the current LOD, now that meshCreated lets
            // UpdateLODMesh run.
            UpdateLODMesh();
        }
        //-------------------------------------------------------------------------------
        protected virtual void ClearMesh()
        {
            // Reset first so the next Create builds the side objects again.
            meshCreated = false;

            base.Clear();

            if (sides != null)
            {
                for (int cc = 0; cc < sides.Length; cc++)
                {
                    if (sides[cc] != null)
                    {
                        DestroyImmediate(sides[cc]);
                    }
                }
            }
            sides                    = null;

            // Generated meshes are destroyed only when mesh6LODs is not the shared source array,
            // so a CustomHeight model that fell back never destroys meshes other models still use.
            if (meshType == MeshType.CustomHeight && mesh6LODs != null && CubeSphereSource.A != null && mesh6LODs != CubeSphereSource.A.CubeSideMeshLODs)
            {
                for (int ll = 0; ll < mesh6LODs.Length; ll++)
                {
                    if (mesh6LODs[ll] == null || mesh6LODs[ll].sides == null)
                    {
                        continue;
                    }
                    for (int cc = 0; cc < mesh6LODs[ll].sides.Length; cc++)
                    {
                        if (mesh6LODs[ll].sides[cc] != null)
                        {
                            DestroyImmediate(mesh6LODs[ll].sides[cc]);
                        }
                    }
                }
                // Dropped so the next CreateMesh generates a fresh set.
                mesh6LODs = null;
            }
        }
        //-------------------------------------------------------------------------------
        public void SetLOD(int __lod)
        {
            // There is no range check: the value must index mesh6LODs, or UpdateLODMesh fails once
            // the mesh exists.
            if(_lod == __lod)
            {
                return;
            }

            _lod = __lod;

            UpdateLODMesh();
        }
        //-------------------------------------------------------------------------------
        public override void FinalizeOnViewGroupsReady(ViewGroup viewGroup)
        {
            // The LOD is chosen from the screen size in pixels once the view groups are ready.
            UpdateLODFromScreenSizePX(screenObject.screenSizePX);
        }
        //-------------------------------------------------------------------------------
        protected void UpdateLODFromScreenSizePX(float screenSizePX)
        {
            // The value is clamped to 0..MaxLOD; for example 300 px gives 5, which becomes MaxLOD
            // if that is lower.
            int new_lod = GetLODFromScreenSizePX(screenSizePX);

            if(new_lod < 0)
            {
                new_lod = 0;
            }

            if(new_lod > CubeSphereSource.A.MaxLOD)
            {
                new_lod = CubeSphereSource.A.MaxLOD;
            }

            // Meshes are reassigned only when the LOD actually changes.
            if(_lod != new_lod)
            {
                _lod = new_lod;
                UpdateLODMesh();
            }
        }
        //-------------------------------------------------------------------------------
        public virtual void UpdateLODMesh()
        {
            if(!meshCreated)
            {
                return;
            }

            // Each side object takes the mesh at the same side index of the chosen LOD.
            CubeMeshSides cms = mesh6LODs[_lod];
            if (sides != null)
            {
                for (int cc = 0; cc < sides.Length; cc++)
                {
                    if (sides[cc] != null)
                    {
                        sides[cc].GetComponent<MeshFilter>().sharedMesh = cms.sides[cc];
                    }
                }
            }
        }
        //------------------------------
        private void AttachMeshVars()
        {
            // On a missing source, the arrays keep whatever they held before; CreateMesh then
            // reads mesh6LODs[0] anyway.
            if(CubeSphereSource.A == null || CubeSphereSource.A.CubeSideMeshLODs == null || CubeSphereSource.A.CubeSingleMeshLODs == null)
            {
                Debug.LogError("Cannot attach : Cube6 meshes not found");
                return;
            }

            mesh6LODs = CubeSphereSource.A.CubeSideMeshLODs;
            mesh1LODs = CubeSphereSource.A.CubeSingleMeshLODs;

            // Checks only that LOD 0 has a first side mesh, then logs; it does not stop the build.
            if(mesh6LODs == null || mesh6LODs.Length == 0 || mesh6LODs[0].sides == null || mesh6LODs[0].sides.Length == 0 || mesh6LODs[0].sides[0] == null)
            {
                Debug.LogError("cube mesh missing - deserialization error ?");
            }
        }
        //-------------------------------------------------------------------------------
        protected static int GetLODFromScreenSizePX(float _ScreenSizePX)
        {
            // Under 8 px gives 1, under 16 gives 2, under 32 gives 3, under 256 gives 4, and
            // anything larger gives 5; for example 20 px gives 3. It never returns 0, so LOD 0 is
            // reached only through SetLOD.
            if (_ScreenSizePX < 8.0f) return 1;
            if (_ScreenSizePX < 16.0f) return 2;
            if (_ScreenSizePX < 32.0f) return 3;
            if (_ScreenSizePX < 256.0f) return 4;
            return 5;
        }
        //-------------------------------------------------------------------------------
        public void EnableSphereMesh(bool enable)
        {
            if(sides == null || sides.Length == 0)
            {
                return;
            }

            for(int cc = 0; cc < sides.Length; cc++)
            {
                if(sides[cc] == null)
                {
                    continue;
                }
                // Only hides or shows the side objects; the meshes and the LOD stay as they are.
                sides[cc].SetActive(enable);
            }
        }
        //-------------------------------------------------------------------------------
        private void AttachMeshVarsCustomHeight()
        {
            // Without exactly six maps or with a zero ratio, the shared meshes are used as in
            // Default.
            if(meshHeightMap == null || meshHeightMap.Length != 6 || meshHeightRatio == 0.0f)
            {
                AttachMeshVars();
                return;
            }

            mesh6LODs = CreateLODs(meshHeightMap, meshHeightRatio);
        }
        //-------------------------------------------------------------------------------
        private class SideIndex
        {
            public int side;
            public int index;
        }

        //-------------------------------------------------------------------------------
        private class VertexMapping
        {
            /// <summary>
            /// Every side vertex that sits at one shared position on the cube: three at a corner,
            /// two on an edge.
            /// </summary>
            public List<SideIndex> sideIndices              = new List<SideIndex>();
        }
        /// <summary>
        /// Static, so all instances share them; CreateVertexMappings rebuilds them and the
        /// CreateMeshSides call that asked for them reads them right away.
        /// </summary>
        private static Dictionary<Vector3, VertexMapping> cornerDict = new Dictionary<Vector3, VertexMapping>();
        private static Dictionary<Vector3, VertexMapping> edgeDict   = new Dictionary<Vector3, VertexMapping>();
        /// <summary>
        /// Expects six side meshes with the same square vertex grid. It samples heights, averages
        /// them at the seams, scales them to a mean of 1, moves each vertex along its radius, then
        /// recomputes normals and averages those at the seams so shading continues across sides.
        /// </summary>
        public static Mesh[] CreateMeshSides(Texture2D[] heightTextures, float heightTexturesRatio, Mesh[] SidesOrig)
        {
            Vector3[][] vertices   = new Vector3[6][]; for(int cc = 0; cc < 6; cc++) vertices[cc]   = SidesOrig[cc].vertices;
            Vector3[][] normals    = new Vector3[6][]; for(int cc = 0; cc < 6; cc++) normals[cc]    = SidesOrig[cc].normals;

            float[][] heights      = new float[6][];
            for(int ss = 0; ss < 6; ss++)
            {
                Texture2D tex;
                Mesh mesh;
                Vector3[] verts;
                Vector2[] uvs;

                tex   = heightTextures[ss];
                mesh  = SidesOrig[ss];
                verts = vertices[ss];
                uvs   = mesh.uv;

                heights[ss] = new float[verts.Length];
                for (int cc = 0; cc < verts.Length; cc++)
                {
                    // The UV is scaled to pixel coordinates and rounded to the nearest texel; the
                    // grayscale value is the raw height.
                    heights[ss][cc] = tex.GetPixel(
                        (int)Mathf.Round(uvs[cc].x * (tex.width  - 1)),
                        (int)Mathf.Round(uvs[cc].y * (tex.height - 1))).grayscale;
                }
            }

            // Must run before the averaging below, which walks the dictionaries this call fills.
            CreateVertexMappings(SidesOrig);

            foreach(VertexMapping m in cornerDict.Values)
            {
                float val = 0.0f;
                foreach(SideIndex si in m.sideIndices)
                {
                    val += heights[si.side][si.index];
                }
                // Each corner is shared by three sides, so their three samples become one common
                // height.
                val /= 3.0f;
                foreach (SideIndex si in m.sideIndices)
                {
                    heights[si.side][si.index] = val;
                }
            }

            foreach(VertexMapping m in edgeDict.Values)
            {
                float val = 0.0f;
                foreach(SideIndex si in m.sideIndices)
                {
                    val += heights[si.side][si.index];
                }
                // Each edge vertex is shared by two sides; averaging gives both the same radius,
                // so no gap opens.
                val /= 2.0f;
                foreach (SideIndex si in m.sideIndices)
                {
                    heights[si.side][si.index] = val;
                }
            }

            float sum = 0.0f;

            for(int cc = 0; cc < 6; cc++)
            {
                for(int hh = 0; hh < heights[cc].Length; hh++)
                {
                    sum += heights[cc][hh];
                }
            }

            // The mean height over all vertices; multiplying by its inverse makes the mean 1. For
            // example, a mean of 0.5 doubles every height.
            float sumAvg = sum / 6.0f / heights[0].Length;
            float sumAvg_Invert = 1.0f / sumAvg;

            for(int cc = 0; cc < 6; cc++)
            {
                for(int hh = 0; hh < heights[cc].Length; hh++)
                {
                    heights[cc][hh] *= sumAvg_Invert;
                }
            }

            int gridCount      = vertices[0].Length;
            Mesh[] meshes_new  = new Mesh[6];

            for (int cc = 0; cc < 6; cc++)
            {
                var verts4  = vertices[cc];
                var norms4  = normals[cc];
                var norms4_ = new Vector3[gridCount];

                for(int nn = 0; nn < gridCount; nn++)
                {
                    // Lerp from 1 to the height by the ratio scales each vertex's distance from
                    // the centre.
                    verts4[nn] *= Mathf.Lerp(1.0f, heights[cc][nn], heightTexturesRatio);

                    norms4_[nn] = norms4[nn];

                }

                Mesh _mesh      = new Mesh();
                _mesh.vertices  = verts4;
                _mesh.normals   = norms4_;
                _mesh.uv        = SidesOrig[cc].uv;
                _mesh.triangles = SidesOrig[cc].triangles;
                _mesh.RecalculateBounds();
                // Normals are computed per side here, so they differ along the seams; the loops
                // below average them.
                _mesh.RecalculateNormals();
                meshes_new[cc] = _mesh;
            }

            for(int cc = 0; cc < 6; cc++)
            {
                // Read back as arrays so the seam averaging can edit them.
                normals[cc] = meshes_new[cc].normals;
            }

            foreach (VertexMapping m in cornerDict.Values)
            {
                Vector3 val = new Vector3();
                foreach(SideIndex si in m.sideIndices)
                {
                    // Normals from every side at the position are summed and then normalised, so
                    // each side gets the same direction there.
                    val += normals[si.side][si.index];
                }
                foreach(SideIndex si in m.sideIndices)
                {
                    normals[si.side][si.index] = val.normalized;
                }
            }

            foreach (VertexMapping m in edgeDict.Values)
            {
                Vector3 val = new Vector3();
                foreach (SideIndex si in m.sideIndices)
                {
                    val += normals[si.side][si.index];
                }
                foreach (SideIndex si in m.sideIndices)
                {
                    normals[si.side][si.index] = val.normalized;
                }
            }

            for(int cc = 0; cc < 6; cc++)
            {
                meshes_new[cc].normals = normals[cc];
                // The normals are set again after the solver, so each mesh ends with the averaged
                // seam normals.
                TangentSolver.Solve(meshes_new[cc], cc == 5);
                meshes_new[cc].normals = normals[cc];
            }

            for(int cc = 0; cc < 6; cc++)
            {
                meshes_new[cc].RecalculateBounds();
                meshes_new[cc].name = "CubeSideMeshCustomHeight" + cc;
            }

            return meshes_new;
        }
        //-------------------------------------------------------------------------------
        public static CubeMeshSides[] CreateLODs(Texture2D[] heightTextures, float heightTexturesRatio)
        {
            // Builds one displaced set for each LOD in the shared source, each from that LOD's own
            // side meshes; the names end in "_LOD" plus the index.
            CubeMeshSides[] mesh6LODs_2 = CubeSphereSource.A.CubeSideMeshLODs;

            CubeMeshSides[] boys_new = new CubeMeshSides[mesh6LODs_2.Length];
            for(int cc = 0; cc < mesh6LODs_2.Length; cc++)
            {
                boys_new[cc]       = new CubeMeshSides();
                boys_new[cc].sides = CreateMeshSides(heightTextures, heightTexturesRatio, mesh6LODs_2[cc].sides);

                for(int ss = 0; ss < 6; ss++)
                {
                    boys_new[cc].sides[ss].name = boys_new[cc].sides[ss].name + "_LOD" + cc;
                }
            }

            return boys_new;
        }
        //-------------------------------------------------------------------------------
        private static void CreateVertexMappings(Mesh[] sidesOrig)
        {
            Vector3[][] vertices  = new Vector3[6][]; for(int cc = 0; cc < 6; cc++) vertices[cc]  = sidesOrig[cc].vertices;
            // Assumes a square grid: 25 vertices give gridSize 5 and gridUpper 4.
            int gridSize          = (int)Mathf.Round(Mathf.Sqrt(vertices[0].Length));
            int gridUpper         = gridSize - 1;
            int[] indicesCorner   = CreateCornerIndices(gridUpper);
            int[] indicesEdge     = CreateEdgeIndices(gridUpper);

            // Cleared so that entries from an earlier call or another LOD do not mix in.
            cornerDict.Clear();
            edgeDict.Clear();

            for(int ss = 0; ss < 6; ss++)
            {
                Vector3[] verts = vertices[ss];
                int cc          = 0;

                for(; cc < indicesCorner.Length; cc++)
                {
                    {
                        int    idx    = indicesCorner[cc];
                        // Keyed by exact position, so sides match only where their border vertices
                        // have equal coordinates.
                        Vector3 norm4 = verts[idx];

                        VertexMapping m;
                        if(cornerDict.ContainsKey(norm4))
                        {
                            m = cornerDict[norm4];
                        }
                        else
                        {
                            m = new VertexMapping();
                            cornerDict[norm4] = m;
                        }

                        SideIndex si    = new SideIndex();
                        si.side         = ss;
                        si.index        = idx;
                        m.sideIndices.Add(si);
                    }
                }

                cc = 0;
                for(; cc < indicesEdge.Length; cc++)
                {
                    int   idx          = indicesEdge[cc];
                    Vector3 norm4      = verts[idx];

                    VertexMapping m;
                    if(edgeDict.ContainsKey(norm4))
                    {
                        m = edgeDict[norm4];
                    }
                    else
                    {
                        m = new VertexMapping();
                        edgeDict[norm4] = m;
                    }

                    SideIndex si    = new SideIndex();
                    si.side         = ss;
                    si.index        = idx;
                    m.sideIndices.Add(si);
                }
            }

            // These checks only log errors; the mapping is used even if they fail.
            if (cornerDict.Keys.Count != 8)
            {
                Debug.LogError("Mapping corners FAILED (1) ...  cornerDict.Keys.Count:" + cornerDict.Keys.Count);
            }

            // Each side has 4·(gridSize−2) edge vertices, shared in pairs: 6·4·3/2 = 36 = 12·3 for
            // gridSize 5.
            if (edgeDict.Keys.Count != (12 * (gridSize-2)))
            {
                Debug.LogError("Mapping edges FAILED (1) ...  edgeDict.Keys.Count:" + edgeDict.Keys.Count);
            }

            foreach (VertexMapping m in cornerDict.Values)
            {
                if (m.sideIndices.Count != 3)
                {
                    Debug.LogError("Mapping corners FAILED (2) ...  m.sideIndices.Count:" + m.sideIndices.Count);
                    break;
                }
            }

            foreach (VertexMapping m in edgeDict.Values)
            {
                if (m.sideIndices.Count != 2)
                {
                    Debug.LogError("Mapping edges FAILED (2) ...  m.sideIndices.Count:" + m.sideIndices.Count);
                    break;
                }
            }
        }
        //-------------------------------------------------------------------------------
        private static int[] CreateCornerIndices(int gridSize)
        {
            // The argument is the last grid index. With 4 (a 5×5 grid), the corners are 0, 4, 20
            // and 24.
            int n  = gridSize;
            int a  = n + 1;
            int cc = 0;
            int[] indices        = new int[4];

            indices[cc++] = 0;
            indices[cc++] = n;
            indices[cc++] = n * a;
            indices[cc++] = n * a + n;

            return indices;
        }
        //-------------------------------------------------------------------------------
        private static int[] CreateEdgeIndices(int gridSize)
        {
            // With 4 (a 5×5 grid), the non-corner border indices are 1–3 (first row), 21–23 (last
            // row), 5, 10, 15 (first column) and 9, 14, 19 (last column).
            int n  = gridSize;
            int a  = n + 1;
            int cc = 0;
            int[] indices = new int[4 * (a - 2)];


            int n_x_a = n * a;
            for(int hh = 1; hh < n; hh++)
                indices[cc++] = hh;

            for(int hh = 1; hh < n; hh++)
                indices[cc++] = hh + n_x_a;

            for(int hh = 1; hh < n; hh++)
                indices[cc++] = hh * a;

            for(int hh = 1; hh < n; hh++)
                indices[cc++] = hh * a + n;

            return indices;
        }
    }
}

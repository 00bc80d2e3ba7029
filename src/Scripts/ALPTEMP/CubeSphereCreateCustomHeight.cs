/*
 * Builds height-displaced copies of the sphere side meshes held in CubeSphereSource.A, using one
 * grayscale height texture per side. CreateLODs calls CreateMeshSides once per detail level.
 * CreateMeshSides samples a height at each vertex UV, then has CreateVertexMappings fill two
 * static dictionaries grouping border vertices that share a position. It averages heights across
 * those groups, rescales all heights to a mean of 1, pushes vertices outward by a blend of that
 * height, and recomputes normals. The normals are then averaged across the same groups, so
 * neighbouring sides meet without gaps or shading seams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0436
#pragma warning disable 0109

public class CubeSphereCreateCustomHeight : MonoBehaviour
{
    #region Start
    /// <summary>
    /// Shared state: CreateVertexMappings clears and refills both dictionaries, and CreateMeshSides
    /// reads them right after. Keys are vertex positions. Corner groups hold the copies from three
    /// sides, and edge groups the copies from two.
    /// </summary>
    static Dictionary<Vector3, VertexMapping> cornerDict = new Dictionary<Vector3, VertexMapping>();
    static Dictionary<Vector3, VertexMapping> edgeDict = new Dictionary<Vector3, VertexMapping>();
    #endregion

    //-------------------------------------------------------------------

    public static CubeMeshSides[] CreateLODs(Texture2D[] heightTextures, float heightTexturesRatio)
    {
        // The result has one entry per level of the source table, with each level displaced from
        // the matching source meshes.
        CubeMeshSides[] CubeSideMeshMaxLODs = CubeSphereSource.A.CubeSideMeshLODs;

        CubeMeshSides[] CubeSideMeshLODs = new CubeMeshSides[CubeSideMeshMaxLODs.Length];

        for (int i = 0; i < CubeSideMeshLODs.Length; i++)
        {
            CubeSideMeshLODs[i] = new CubeMeshSides();

            CubeSideMeshLODs[i].sides = CreateMeshSides(heightTextures, heightTexturesRatio, CubeSideMeshMaxLODs[i].sides);

            // Assumes six sides per level. The suffix extends the CubeSideMeshCustomHeight name
            // given in CreateMeshSides.
            for (int n = 0; n < 6; n++)
            {
                CubeSideMeshLODs[i].sides[n].name = CubeSideMeshLODs[i].sides[n].name + "_LOD" + i;
            }
        }

        return CubeSideMeshLODs;
    }

    //-------------------------------------------------------------------

    public static Mesh[] CreateMeshSides(Texture2D[] heightTextures, float heightTexturesRatio, Mesh[] SidesOrig)
    {
        #region Start
        int i, n;

        // These per-side arrays are worked on in place and become the vertex and normal data of
        // the new meshes.
        Vector3[][] allVertices = new Vector3[6][];
        Vector3[][] allNormals = new Vector3[6][];

        for (i = 0; i < 6; i++)
        {
            allVertices[i] = SidesOrig[i].vertices;
            allNormals[i] = SidesOrig[i].normals;
        }

        float[][] allHeights = new float[6][];

        for (int A = 0; A < 6; A++)
        {
            // heightTextures must hold one texture per side, with index A matching side A of
            // SidesOrig.
            Texture2D tex = heightTextures[A];

            Mesh ms = SidesOrig[A];

            Vector3[] orig = allVertices[A];
            Vector2[] uvs = ms.uv;

            float[] heits = new float[orig.Length];

            allHeights[A] = heits;

            for (i = 0; i < orig.Length; i++)
            {
                // Nearest-pixel lookup: each UV component is scaled to the last pixel index and
                // rounded. For example, u = 0.5 on a texture 257 pixels wide reads column 128.
                heits[i] = tex.GetPixel((int)Mathf.Round((uvs[i].x) * (tex.width - 1)), (int)Mathf.Round((uvs[i].y)*(tex.height - 1))).grayscale;
            }
        }
        #endregion

        // Must run after sampling and before the averaging loops, since those loops walk the
        // dictionaries filled here.
        CreateVertexMappings(SidesOrig);

        foreach (VertexMapping m in cornerDict.Values)
        {
            float h = 0;
            foreach (SideIndex ind in m.sideIndices)
            {
                h += allHeights[ind.side][ind.index];
            }

            // Divides by the expected group sizes, 3 at corners and 2 on edges, which
            // CreateVertexMappings checks. Afterwards every copy of a border vertex has the same
            // height, so adjacent sides displace it identically.
            h /= 3;

            foreach (SideIndex ind in m.sideIndices)
            {
                allHeights[ind.side][ind.index] = h;
            }
        }

        foreach (VertexMapping m in edgeDict.Values)
        {
            float h = 0;
            foreach (SideIndex ind in m.sideIndices)
            {
                h += allHeights[ind.side][ind.index];
            }

            h /= 2;

            foreach (SideIndex ind in m.sideIndices)
            {
                allHeights[ind.side][ind.index] = h;
            }
        }

        #region Start
        float totHeight = 0;

        for (i = 0; i < 6; i++)
        {
            for (n = 0; n < allHeights[i].Length; n++)
            {
                totHeight += allHeights[i][n];
            }
        }

        // The mean runs over all six sides and assumes each side has side 0's vertex count.
        // Scaling by its inverse makes the average height 1: a mean grayscale of 0.4 multiplies
        // every height by 2.5. A mean of 0 makes div infinite.
        float meanHeight = (totHeight/6)/allHeights[0].Length;

        float div = 1/meanHeight;

        for (i = 0; i < 6; i++)
        {
            for (n = 0; n < allHeights[i].Length; n++)
            {
                allHeights[i][n] *= div;
            }
        }

        int vertCnt = allVertices[0].Length;

        Mesh[] outMeshs = new Mesh[6];

        for (i = 0; i < 6; i++)
        {
            Vector3[] vertices = allVertices[i];
            Vector3[] normals = allNormals[i];
            float[] heights = allHeights[i];

            Vector3[] newNormals = new Vector3[vertCnt];

            for (n = 0; n < vertCnt; n++)
            {
                // heightTexturesRatio blends between the undisplaced sphere at 0 and full height
                // at 1. For example, height 1.2 at ratio 0.5 scales the vertex by 1.1.
                vertices[n] *= Mathf.Lerp(1.0f, heights[n], heightTexturesRatio);

                newNormals[n] = normals[n];
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.normals = newNormals;
            mesh.uv = SidesOrig[i].uv;
            mesh.triangles = SidesOrig[i].triangles;

            mesh.RecalculateBounds();
            // RecalculateNormals replaces the copied normals with ones derived from the displaced
            // triangles. It works per mesh, so border copies on adjacent sides end up with
            // different normals until the averaging below.
            mesh.RecalculateNormals();

            outMeshs[i] = mesh;
        }

        // recalculate normals
        for (i = 0; i < 6; i++)
        {
            allNormals[i] = outMeshs[i].normals;
        }

        // The normals of a shared position are summed and normalized, giving every copy the same
        // direction so the shading continues across the seam.
        foreach (VertexMapping m in cornerDict.Values)
        {
            Vector3 nrm = new Vector3();
            foreach (SideIndex ind in m.sideIndices)
            {
                nrm += allNormals[ind.side][ind.index];
            }

            foreach (SideIndex ind in m.sideIndices)
            {
                allNormals[ind.side][ind.index] = nrm.normalized;
            }
        }

        foreach (VertexMapping m in edgeDict.Values)
        {
            Vector3 nrm = new Vector3();
            foreach (SideIndex ind in m.sideIndices)
            {
                nrm += allNormals[ind.side][ind.index];
            }

            foreach (SideIndex ind in m.sideIndices)
            {
                allNormals[ind.side][ind.index] = nrm.normalized;
            }
        }

        for (i = 0; i < 6; i++)
        {
            // Normals are assigned before and again after TangentSolver.Solve, so whatever Solve
            // writes, the mesh ends with the averaged normals. Only side 5 passes true.
            outMeshs[i].normals = allNormals[i];
            TangentSolver.Solve(outMeshs[i], i == 5);
            outMeshs[i].normals = allNormals[i];
        }

        for (i = 0; i < 6; i++)
        {
            outMeshs[i].RecalculateBounds();
            outMeshs[i].name = "CubeSideMeshCustomHeight" + i;
        }
        #endregion

        return outMeshs;
    }

    //-------------------------------------------------------------------

    class SideIndex
    {
        public int side;
        public int index;
    }

    //-------------------------------------------------------------------

    class VertexMapping
    {
        /// <summary>
        /// Lists every (side, vertex index) pair found at one position. CreateMeshSides averages
        /// heights and normals over these pairs.
        /// </summary>
        public List<SideIndex> sideIndices = new List<SideIndex>();
    }

    //-------------------------------------------------------------------

    static void CreateVertexMappings(Mesh[] SidesOrig)
    {
        int i;
        Vector3[][] allVertices = new Vector3[6][];

        for (i = 0; i < 6; ++i)
        {
            allVertices[i] = SidesOrig[i].vertices;
        }

        Vector3[] vertices;

        // Side meshes are square grids, so for example 289 vertices gives 17 per row and a
        // cubeSize of 16 cells.
        int gridSize = (int)Mathf.Round(Mathf.Sqrt(allVertices[0].Length));

        int cubeSize = gridSize - 1;

        // Both helpers receive the cell count per row, even though their parameter is named
        // gridSize.
        var cornerIndices = CreateCornerIndices(cubeSize);

        var   edgeIndices = CreateEdgeIndices(cubeSize);

        cornerDict.Clear();
        edgeDict.Clear();

        for (int s = 0; s < 6; s++)
        {
            vertices = allVertices[s];

            for (i = 0; i < cornerIndices.Length; i++)
            {
                var index = cornerIndices[i];
                var v = vertices[index];

                VertexMapping m;

                // Lookup is by exact Vector3.Equals, so copies on neighbouring sides group only
                // when their coordinates are identical floats.
                if (cornerDict.ContainsKey(v))
                {
                    m = cornerDict[v];
                }
                else
                {
                    m = new VertexMapping();

                    cornerDict[v] = m;
                }

                var indexInfo = new SideIndex()
                {
                    side = s,
                    index = index
                };

                m.sideIndices.Add(indexInfo);
            }

            for (i = 0; i < edgeIndices.Length; i++)
            {
                var index = edgeIndices[i];
                var v = vertices[index];

                VertexMapping m;

                if (edgeDict.ContainsKey(v))
                {
                    m = edgeDict[v];
                }
                else
                {
                    m = new VertexMapping();

                    edgeDict[v] = m;
                }

                var indexInfo = new SideIndex()
                {
                    side = s,
                    index = index
                };

                m.sideIndices.Add(indexInfo);
            }
        }

        // The expected totals are 8 cube corners, plus cubeSize - 1 interior points on each of the
        // 12 cube edges (180 for cubeSize 16). A mismatch is only logged, and CreateMeshSides
        // still averages with its fixed divisors.
        if (cornerDict.Keys.Count != 8)
        {
            Debug.LogError("Mapping corners FAILED (1) ...  cornerDict.Keys.Count:" + cornerDict.Keys.Count);
        }

        if (edgeDict.Keys.Count != 12*(cubeSize - 1))
        {
            Debug.LogError("Mapping edges FAILED (1) ...  edgeDict.Keys.Count:" + edgeDict.Keys.Count);
        }

        // Stops at the first wrongly sized group, so each loop logs at most one such error.
        foreach (var m in cornerDict.Values)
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

    //-------------------------------------------------------------------

    static int[] CreateCornerIndices(int gridSize)
    {
        var cubeSize = gridSize;
        var sideSize = gridSize + 1;

        int v = 0;

        var arr = new int[4];

        // corner indices
        arr[v++] = 0;                                    // left-bottom
        // The grid is row-major with sideSize vertices per row. For cubeSize 16 the corners are 0,
        // 16, 272 and 288.
        arr[v++] = cubeSize;                             // right-bottom
        arr[v++] = cubeSize*sideSize;                    // left-top
        arr[v++] = cubeSize*sideSize + cubeSize; // right-top

        return arr;
    }

    //-------------------------------------------------------------------

    static int[] CreateEdgeIndices(int gridSize)
    {
        var cubeSize = gridSize;
        var sideSize = gridSize + 1;

        int v = 0;

        // Each of the four borders contributes cubeSize - 1 interior vertices, with corners
        // excluded. The array is empty when cubeSize is 1.
        var arr = new int[4*(sideSize - 2)];

        // s is the index of the first vertex in the top row. For cubeSize 16 the top row gives
        // 273..287, the left column 17, 34, ... 255, and the right column 33, 50, ... 271.
        int s = cubeSize*sideSize;

        // bottom side
        for (int i = 1; i < cubeSize; i++)
        {
            arr[v++] = i;
        }

        // top side
        for (int i = 1; i < cubeSize; i++)
        {
            arr[v++] = i + s;
        }

        // left side
        for (int i = 1; i < cubeSize; i++)
        {
            arr[v++] = i*sideSize;
        }

        // right side
        for (int i = 1; i < cubeSize; i++)
        {
            arr[v++] = i*sideSize + cubeSize;
        }

        return arr;
    }
}

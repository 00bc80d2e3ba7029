using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shared cube sphere meshes of all LODs (0 ~ MaxLOD), made once on first use (the sides by CubeSphereCreateFull):
///  - CubeSideMeshLODs: the six sides with tangents, CubeSideMeshLODsNormalSame: the six sides without tangents,
///  - CubeSideMeshHalf1/2LODs: half spheres cut by the plane x + z = 0 (Half1 keeps x + z &lt; 0, Half2 the other half):
///    sides Top, Bottom, the two whole sides (Half1: Right, Back; Half2: Left, Front) and the Cut disc,
///    made from the sides without tangents; ...FromFullLODs the same made from the sides with tangents, in the
///    slots of the whole sphere's sides (0 Top ... 5 Back, the Cut 6, the removed sides empty) as CubeSphere's half reads them,
///  - CubeSingleMesh*LODs: the same sides joined into one mesh.
/// </summary>
public class CubeSphereSource : MonoBehaviour
{
    private static CubeSphereSource _A;
    public static CubeSphereSource A
    {
        get
        {
            if (_A == null)
            {
                _A = FindObjectOfType<CubeSphereSource>();
                if (_A == null)
                {
                    _A = new GameObject("CubeSphereSource").AddComponent<CubeSphereSource>();
                }
            }
            return _A;
        }
    }

    public int MaxLOD { get { return 5; } }

    public Shader defaultSphereShader;
    public Shader DefaultSphereShader
    {
        get
        {
            if (defaultSphereShader == null) defaultSphereShader = Shader.Find("Standard");
            return defaultSphereShader;
        }
    }

    private CubeMeshSides[] _sides, _sidesNormalSame, _half1, _half2, _half1FromFull, _half2FromFull;
    private Mesh[] _single, _singleHalf1, _singleHalf2;

    public CubeMeshSides[] CubeSideMeshLODs { get { if (_sides == null) _sides = CubeSphereCreateFull.CreateLODs(false); return _sides; } }
    public CubeMeshSides[] CubeSideMeshLODsNormalSame { get { if (_sidesNormalSame == null) _sidesNormalSame = CubeSphereCreateFull.CreateLODs(true); return _sidesNormalSame; } }
    public CubeMeshSides[] CubeSideMeshHalf1LODs { get { if (_half1 == null) _half1 = CreateHalfLODs(CubeSideMeshLODsNormalSame, false); return _half1; } }
    public CubeMeshSides[] CubeSideMeshHalf2LODs { get { if (_half2 == null) _half2 = CreateHalfLODs(CubeSideMeshLODsNormalSame, true); return _half2; } }
    public CubeMeshSides[] CubeSideMeshHalf1FromFullLODs { get { if (_half1FromFull == null) _half1FromFull = ToSideSlots(CreateHalfLODs(CubeSideMeshLODs, false), false); return _half1FromFull; } }
    public CubeMeshSides[] CubeSideMeshHalf2FromFullLODs { get { if (_half2FromFull == null) _half2FromFull = ToSideSlots(CreateHalfLODs(CubeSideMeshLODs, true), true); return _half2FromFull; } }
    public Mesh[] CubeSingleMeshLODs { get { if (_single == null) _single = CreateSingleLODs(CubeSideMeshLODs, "CubeSingleMesh"); return _single; } }
    public Mesh[] CubeSingleMeshHalf1LODs { get { if (_singleHalf1 == null) _singleHalf1 = CreateSingleLODs(CubeSideMeshHalf1FromFullLODs, "CubeSingleMeshHalf1"); return _singleHalf1; } }
    public Mesh[] CubeSingleMeshHalf2LODs { get { if (_singleHalf2 == null) _singleHalf2 = CreateSingleLODs(CubeSideMeshHalf2FromFullLODs, "CubeSingleMeshHalf2"); return _singleHalf2; } }

    private void Awake()
    {
        if (_A == null) _A = this;
    }

    //-------------------------------------------------------------------

    // the grid size of a LOD in CubeSphereCreateFull.CreateMeshSides
    private static readonly int[] GridSizes = { 1, 4, 12, 16, 24, 32 };

    //-------------------------------------------------------------------

    private static CubeMeshSides[] CreateHalfLODs(CubeMeshSides[] full, bool second)
    {
        CubeMeshSides[] lods = new CubeMeshSides[full.Length];
        for (int lod = 0; lod < full.Length; lod++)
        {
            Mesh[] s = full[lod].sides;
            lods[lod] = new CubeMeshSides();
            lods[lod].sides = new Mesh[]
            {
                CreateHalfSide(s[0], second),
                CreateHalfSide(s[4], second),
                CopyMesh(second ? s[1] : s[3]),
                CopyMesh(second ? s[2] : s[5]),
                CreateCut(GridSizes[lod] * 4, second),
            };
            string half = second ? "_Half2" : "_Half1";
            for (int n = 0; n < 4; n++) lods[lod].sides[n].name = s[new int[] { 0, 4, second ? 1 : 3, second ? 2 : 5 }[n]].name + half;
            lods[lod].sides[4].name = "CubeSideMeshCut" + half + "_LOD" + lod;
        }
        return lods;
    }

    // a CubeSphere half (SetTypeHalf) keeps each side in its slot of the whole sphere (0 Top ... 5 Back) and the Cut in 6
    // (SC_PlanetStructure_Body reads Sides[6]); the removed sides' slots stay empty
    private static CubeMeshSides[] ToSideSlots(CubeMeshSides[] lods, bool second)
    {
        foreach (CubeMeshSides lod in lods)
        {
            Mesh[] s = lod.sides;
            lod.sides = new Mesh[7];
            lod.sides[0] = s[0];
            lod.sides[4] = s[1];
            lod.sides[second ? 1 : 3] = s[2];
            lod.sides[second ? 2 : 5] = s[3];
            lod.sides[6] = s[4];
        }
        return lods;
    }

    // the triangles of a Top or Bottom side with a corner on one side of the plane x + z = 0
    // (a triangle that the plane crosses goes to both halves; the Cut covers the rest)
    private static Mesh CreateHalfSide(Mesh side, bool second)
    {
        Vector3[] vertices = side.vertices;
        int[] triangles = side.triangles;
        List<int> kept = new List<int>();
        for (int t = 0; t + 2 < triangles.Length; t += 3)
        {
            bool inside = false;
            for (int n = 0; n < 3; n++)
            {
                float d = vertices[triangles[t + n]].x + vertices[triangles[t + n]].z;
                if (second ? d > 0.00001f : d < -0.00001f) inside = true;
            }
            if (inside)
            {
                kept.Add(triangles[t]); kept.Add(triangles[t + 1]); kept.Add(triangles[t + 2]);
            }
        }
        Mesh mesh = CopyMesh(side);
        mesh.triangles = kept.ToArray();
        mesh.RecalculateBounds();
        return mesh;
    }

    private static Mesh CopyMesh(Mesh from)
    {
        Mesh mesh = new Mesh();
        mesh.name = from.name;
        mesh.vertices = from.vertices;
        mesh.normals = from.normals;
        mesh.tangents = from.tangents;
        mesh.uv = from.uv;
        mesh.triangles = from.triangles;
        mesh.bounds = from.bounds;
        return mesh;
    }

    // the disc where the half sphere is cut, facing the removed half
    private static Mesh CreateCut(int segments, bool second)
    {
        if (segments < 8) segments = 8;
        Vector3 e1 = new Vector3(1, 0, -1).normalized;
        Vector3 normal = new Vector3(1, 0, 1).normalized * (second ? -1f : 1f);

        Vector3[] vertices = new Vector3[segments + 1];
        Vector3[] normals  = new Vector3[segments + 1];
        Vector2[] uvs      = new Vector2[segments + 1];
        int[] triangles    = new int[segments * 3];

        vertices[0] = Vector3.zero;
        normals[0]  = normal;
        uvs[0]      = new Vector2(0.5f, 0.5f);
        for (int i = 0; i < segments; i++)
        {
            float angle = i * 2f * Mathf.PI / segments;
            float c = Mathf.Cos(angle), s = Mathf.Sin(angle);
            vertices[i + 1] = e1 * c + Vector3.up * s;
            normals[i + 1]  = normal;
            uvs[i + 1]      = new Vector2(0.5f + 0.5f * c, 0.5f + 0.5f * s);

            int a = i + 1, b = (i + 1) % segments + 1;
            triangles[i * 3]     = 0;
            triangles[i * 3 + 1] = second ? b : a;
            triangles[i * 3 + 2] = second ? a : b;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        return mesh;
    }

    //-------------------------------------------------------------------

    private static Mesh[] CreateSingleLODs(CubeMeshSides[] lods, string name)
    {
        Mesh[] meshes = new Mesh[lods.Length];
        for (int lod = 0; lod < lods.Length; lod++)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals  = new List<Vector3>();
            List<Vector4> tangents = new List<Vector4>();
            List<Vector2> uvs      = new List<Vector2>();
            List<int> triangles    = new List<int>();
            foreach (Mesh side in lods[lod].sides)
            {
                if (side == null) continue;
                int offset = vertices.Count;
                Vector3[] v = side.vertices;
                Vector4[] t = side.tangents;
                vertices.AddRange(v);
                normals.AddRange(side.normals);
                uvs.AddRange(side.uv);
                for (int i = 0; i < v.Length; i++) tangents.Add(i < t.Length ? t[i] : new Vector4(1, 0, 0, 1));
                foreach (int index in side.triangles) triangles.Add(index + offset);
            }
            Mesh mesh = new Mesh();
            mesh.name = name + "_LOD" + lod;
            mesh.vertices = vertices.ToArray();
            mesh.normals = normals.ToArray();
            mesh.tangents = tangents.ToArray();
            mesh.uv = uvs.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateBounds();
            meshes[lod] = mesh;
        }
        return meshes;
    }
}

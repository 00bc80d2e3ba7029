/*
 * Builds one full or half sphere out of separate child objects, one per cube-side mesh, taking the
 * meshes from shared LOD tables on CubeSphereSource.A. CreateSphere picks the table by type,
 * creates named side objects with a MeshFilter and a MeshRenderer, and then calls SetLOD(3) to
 * assign the meshes. The LOD is clamped to the range 0 to MaxLOD, and UpdateLOD swaps the
 * sharedMesh on each side. Materials are saved and loaded by side index, with a new default-shader
 * material as the fallback.
 */
using UnityEngine;

public class SC_PlanetStructure_LayerSphere : MonoBehaviour
{
    public GameObject[] Sides;
    public CubeMeshSides[] CubeSideMeshLODs;
    [HideInInspector]
    public MeshType meshType;

    public int LOD = -1;

    public enum MeshType { FullSphere, HalfSphereA, HalfSphereB}

    public virtual void CreateSphere()
    {
        ClearSphere();

        CreateMesh();

        // The side count comes from the LOD 0 mesh table. Names are given to indices 0 to 5 on
        // full spheres and 0 to 4 on halves, with 4 as the cut face; other sides stay unnamed.
        Sides = new GameObject[CubeSideMeshLODs[0].sides.Length];

        for (int i = 0; i < Sides.Length; i++)
        {
            GameObject side = new GameObject();
            side.transform.SetParent(transform, false);
            side.gameObject.layer = gameObject.layer;
            switch (meshType)
            {
                case MeshType.FullSphere:
                    {
                        switch (i)
                        {
                            case 0:
                                side.name = "Side" + i + "_Top";
                                break;
                            case 1:
                                side.name = "Side" + i + "_Left";
                                break;
                            case 2:
                                side.name = "Side" + i + "_Front";
                                break;
                            case 3:
                                side.name = "Side" + i + "_Right";
                                break;
                            case 4:
                                side.name = "Side" + i + "_Bottom";
                                break;
                            case 5:
                                side.name = "Side" + i + "_Back";
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                case MeshType.HalfSphereA:
                case MeshType.HalfSphereB:
                    {
                        switch (i)
                        {
                            case 0:
                                side.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + i + "_Top";
                                break;
                            case 1:
                                side.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + i + "_Bottom";
                                break;
                            case 2:
                                // Left/Right and Front/Back are swapped between the two halves.
                                side.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + i + "_" + (meshType == MeshType.HalfSphereB ? "Left" : "Right");
                                break;
                            case 3:
                                side.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + i + "_" + (meshType == MeshType.HalfSphereB ? "Front" : "Back");
                                break;
                            case 4:
                                side.name = "Side" + (meshType == MeshType.HalfSphereA ? "A" : "B") + i + "_Cut";
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                default:
                    break;
            }
            side.AddComponent<MeshFilter>();
            side.AddComponent<MeshRenderer>();
            Sides[i] = side;
        }

        // ClearSphere has already forced the LOD to 0, so this call differs from it and reaches
        // UpdateLOD whenever MaxLOD is above 0.
        SetLOD(3);
    }

    public virtual void ClearSphere()
    {
        if (Sides != null)
        {
            for (int i = 0; i < Sides.Length; i++)
            {
                if (Sides[i] != null)
                    DestroyImmediate(Sides[i]);
                Sides[i] = null;
            }
        }
        Sides = null;
        // -2 clamps to 0, and because Sides is null, UpdateLOD returns early.
        SetLOD(-2);
    }

    public virtual void SetLOD(int _LOD)
    {
        // Clamped to the range 0 to MaxLOD; only a real change triggers a mesh swap.
        if (_LOD < 0) _LOD = 0;
        if (_LOD > CubeSphereSource.A.MaxLOD) _LOD = CubeSphereSource.A.MaxLOD;
        if (LOD != _LOD)
        {
            LOD = _LOD;
            UpdateLOD();
        }
    }
    public virtual void UpdateLOD()
    {
        if (LOD < 0) LOD = 0;
        if (LOD > CubeSphereSource.A.MaxLOD) LOD = CubeSphereSource.A.MaxLOD;
        if (Sides == null) return;
        // Loops over the table's side count and indexes Sides with it, so no LOD table may hold
        // more sides than Sides.
        for (int i = 0; i < CubeSideMeshLODs[LOD].sides.Length; i++)
        {
            if (Sides[i] != null)
                Sides[i].GetComponent<MeshFilter>().sharedMesh = CubeSideMeshLODs[LOD].sides[i];
        }
    }


    private void CreateMesh()
    {
        switch (meshType)
        {
            case MeshType.FullSphere:
                // Both half types draw from the same half mesh table; they differ in their side
                // names and in the rotation the layer gives half B.
                CubeSideMeshLODs = CubeSphereSource.A.CubeSideMeshLODsNormalSame;
                break;
            case MeshType.HalfSphereA:
                CubeSideMeshLODs = CubeSphereSource.A.CubeSideMeshHalf1LODs;
                break;
            case MeshType.HalfSphereB:
                CubeSideMeshLODs = CubeSphereSource.A.CubeSideMeshHalf1LODs;
                break;
            default:
                break;
        }
    }

    public Material[] SaveMaterials()
    {
        // Index i of the result is side i's material, null where a side is missing; a sphere with
        // no sides gives null.
        if (Sides == null) return null;
        Material[] mats = new Material[Sides.Length];
        for (int i = 0; i < Sides.Length; i++)
            if (Sides[i] != null)
                mats[i] = Sides[i].GetComponent<Renderer>().sharedMaterial;
        return mats;
    }
    public void LoadMaterials(Material[] materials)
    {
        if (Sides == null) return;
        // A null or empty array sends control to the default branch below. Entries past the end of
        // the array, or null entries, leave that side's current material.
        if (materials != null && materials.Length != 0)
        {
            for (int i = 0; i < Sides.Length; i++)
            {
                if (i >= materials.Length) continue;
                if(materials[i] != null)
                    if (Sides[i] != null)
                    {
                        Sides[i].GetComponent<Renderer>().sharedMaterial = materials[i];
                        // The keyword is enabled on the shared material itself, so every renderer
                        // using that material is affected.
                        Sides[i].GetComponent<Renderer>().sharedMaterial.EnableKeyword("_NORMALMAP");
                    }
            }
        }
        else
        {
            // Each call makes one new material from the defaultShader reached through
            // Control.A.planetStructure, and all sides share it.
            Material defMat = new Material(Control.A.planetStructure.defaultShader);
            for (int i = 0; i < Sides.Length; i++)
            {
                if (Sides[i] != null)
                {
                    Sides[i].GetComponent<Renderer>().sharedMaterial = defMat;
                    Sides[i].GetComponent<Renderer>().sharedMaterial.EnableKeyword("_NORMALMAP");
                }
            }
        }
    }
}

/*
 * Shows a sphere built from per-side child objects whose MeshFilters share meshes from the global
 * CubeSphereSource.A tables, and switches their detail level by on-screen size. CreateSphere
 * clears old children, picks the full table or one of two half tables, and adds a unit
 * SphereCollider when none exists. It then makes one child per non-null LOD 0 side mesh and
 * applies LOD 3. SetLOD and UpdateLOD clamp the level to 0..MaxLOD. UpdateScreenSize turns camera
 * distance into a pixel size and maps it to a level through GetLODFromScreenSizePX.
 */
using System;
using UnityEngine;

#pragma warning disable 0436
#pragma warning disable 0109

public class CubeSphere : MonoBehaviour
{
    public GameObject[] Sides;

    public CubeMeshSides[] CubeSideMeshLODs;

    public Mesh[] CubeSingleMeshLODs;

    /// <summary>
    /// Recomputed on every UpdateScreenSize call, and kept out of Unity serialization.
    /// </summary>
    [NonSerialized]
    public float ScreenSizePX;

    /// <summary>
    /// -1 means no level has been applied yet. Once SetLOD or UpdateLOD has run, the value stays
    /// within 0..CubeSphereSource.A.MaxLOD.
    /// </summary>
    public int LOD = -1;

    public float borderOffset;

    /// <summary>
    /// Set only by SetTypeHalf. CreateMesh reads them to choose the half tables, with isHalfInv
    /// selecting the Half2 set over Half1.
    /// </summary>
    bool isHalf;
    bool isHalfInv;

    //-------------------------------------------------------------------

    public virtual void CreateSphere()
    {
        ClearSphere();

        CreateMesh();

        if (gameObject.GetComponent<SphereCollider>() == null)
        {
            SphereCollider sc = gameObject.AddComponent<SphereCollider>();
            sc.radius = 1;
        }

        // The child count follows the side count of LOD 0. UpdateLOD indexes every other LOD table
        // with the same side numbers.
        Sides = new GameObject[CubeSideMeshLODs[0].sides.Length];

        for (int i = 0; i < Sides.Length; i++)
        {
            // A null side mesh leaves a null entry in Sides, which ClearSphere and UpdateLOD both
            // skip.
            if (CubeSideMeshLODs[0].sides[i] == null)
            {
                continue;
            }

            GameObject go = new GameObject();
            go.transform.SetParent(transform, false);
            go.gameObject.layer = gameObject.layer;

            // Indices 0 to 5 follow the face order produced by CubeSphereCreateFull. Index 6 is
            // named only if a table holds a seventh mesh.
            switch (i)
            {
                case 0: go.name = "Side" + i + "_Top"; break;
                case 1: go.name = "Side" + i + "_Left"; break;
                case 2: go.name = "Side" + i + "_Front"; break;
                case 3: go.name = "Side" + i + "_Right"; break;
                case 4: go.name = "Side" + i + "_Bottom"; break;
                case 5: go.name = "Side" + i + "_Back"; break;
                case 6: go.name = "Side" + i + "_Cut"; break;
            }

            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();

            Sides[i] = go;
        }

        // ClearSphere left LOD at 0 through SetLOD(-2). This call therefore passes the change
        // check and assigns meshes whenever MaxLOD clamps 3 to something above 0.
        SetLOD(3);
    }

    //-------------------------------------------------------------------

    public virtual void ClearSphere()
    {
        if (Sides != null)
        {
            for (int i = 0; i < Sides.Length; i++)
            {
                if (Sides[i] != null)
                {
                    // DestroyImmediate removes the children at once, so a CreateSphere that
                    // follows never sees the old sides.
                    DestroyImmediate(Sides[i]);
                }

                Sides[i] = null;
            }
        }

        Sides = null;

        // -2 clamps to 0. Sides is already null at this point, so UpdateLOD only records the level
        // and touches no mesh.
        SetLOD(-2);
    }

    //-------------------------------------------------------------------

    public virtual void SetLOD(int _LOD)
    {
        if (_LOD < 0)
        {
            _LOD = 0;
        }

        if (_LOD > CubeSphereSource.A.MaxLOD)
        {
            _LOD = CubeSphereSource.A.MaxLOD;
        }

        // UpdateLOD runs only when the level changes, so repeated calls from UpdateScreenSize with
        // an unchanged size reassign nothing.
        if (LOD != _LOD)
        {
            LOD = _LOD;
            UpdateLOD();
        }
    }

    //-------------------------------------------------------------------

    public virtual void UpdateLOD()
    {
        if (LOD < 0)
        {
            LOD = 0;
        }

        if (LOD > CubeSphereSource.A.MaxLOD)
        {
            LOD = CubeSphereSource.A.MaxLOD;
        }

        if (Sides == null)
        {
            return;
        }

        for (int i = 0; i < Sides.Length; i++)
        {
            if (Sides[i] != null)
            {
                // sharedMesh lets every sphere reference the same source mesh for a level rather
                // than owning a copy.
                Sides[i].GetComponent<MeshFilter>().sharedMesh = CubeSideMeshLODs[LOD].sides[i];
            }
        }
    }

    //-------------------------------------------------------------------

    public virtual void UpdateScreenSize(Camera relCamera)
    {
        // Only the x component of the world scale is used, so the size estimate assumes uniform
        // scaling.
        float scale = this.transform.lossyScale.x;

        float distance = Vector3.Distance(this.transform.position, relCamera.transform.position);
        // Keeps the distance above zero when the camera sits at the sphere's centre.
        if (distance < 0.001f)
        {
            distance = 0.001f;
        }

        ScreenSizePX = CameraControl.CameraSphereSizePX(relCamera, distance, scale);

        SetLOD(GetLODFromScreenSizePX(ScreenSizePX));
    }

    //-------------------------------------------------------------------

    protected virtual void CreateMesh()
    {
        if (isHalf)
        {
            if (isHalfInv)
            {
                CubeSideMeshLODs = CubeSphereSource.A.CubeSideMeshHalf2FromFullLODs;
                CubeSingleMeshLODs = CubeSphereSource.A.CubeSingleMeshHalf2LODs;
            }
            else
            {
                CubeSideMeshLODs = CubeSphereSource.A.CubeSideMeshHalf1FromFullLODs;
                CubeSingleMeshLODs = CubeSphereSource.A.CubeSingleMeshHalf1LODs;
            }
        }
        else
        {
            CubeSideMeshLODs = CubeSphereSource.A.CubeSideMeshLODs;
            CubeSingleMeshLODs = CubeSphereSource.A.CubeSingleMeshLODs;
        }
    }

    //-------------------------------------------------------------------

    public static int GetLODFromScreenSizePX(float _ScreenSizePX)
    {
        // Below 8 px gives 1, below 16 gives 2, below 32 gives 3 and below 256 gives 4; anything
        // else gives 5. For example, 20 px gives 3. Level 0 is never returned here.
        if (_ScreenSizePX < 8)
        {
            return 1;
        }
        if (_ScreenSizePX < 16)
        {
            return 2;
        }
        if (_ScreenSizePX < 32)
        {
            return 3;
        }
        if (_ScreenSizePX < 256)
        {
            return 4;
        }

        return 5;
    }

    //-------------------------------------------------------------------------------------

    public virtual void SetTypeHalf(bool inv, CubeSphere halfA = null)
    {
        // The flags must be set before CreateSphere, because its CreateMesh call reads them to
        // pick the tables.
        isHalf = true;
        isHalfInv = inv;

        CreateSphere();
    }
}

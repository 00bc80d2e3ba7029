/*
 * One shell of the cut-away, made of either one full sphere or two half spheres created as child
 * objects. Materials survive rebuilds: ClearSpheres saves them from HalfSphereA, and CreateSpheres
 * loads that same array into both halves. The LOD is cached and passed to the halves only when it
 * changes. It starts at -2 so the first call always forwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class SC_PlanetStructure_Layer : MonoBehaviour
{
    /// <summary>
    /// Relative thickness; the body scales this shell by the running weight total.
    /// </summary>
    public float Weight;

    [HideInInspector]
    public SC_PlanetStructure_LayerSphere HalfSphereA;
    [HideInInspector]
    public SC_PlanetStructure_LayerSphere HalfSphereB;
    /// <summary>
    /// Set by the body before CreateSpheres is called; it picks one full sphere or two halves.
    /// </summary>
    [HideInInspector]
    public MeshType meshType;
    public Material[] SavedMaterials;

    public enum MeshType { SingleSphere, MultiSphere}
    private int LOD = -2;

    public void CreateSpheres()
    {
        ClearSpheres();
        switch (meshType)
        {
            case MeshType.SingleSphere:
                {
                    GameObject obj = new GameObject();
                    obj.name = "ObjectA";
                    obj.layer = gameObject.layer;
                    obj.transform.SetParent(transform, false);
                    HalfSphereA = obj.AddComponent<SC_PlanetStructure_LayerSphere>();
                    HalfSphereA.meshType = SC_PlanetStructure_LayerSphere.MeshType.FullSphere;
                    HalfSphereA.CreateSphere();
                    break;
                }
            case MeshType.MultiSphere:
                {
                    GameObject objA = new GameObject();
                    GameObject objB = new GameObject();
                    objA.name = "ObjectA";
                    objB.name = "ObjectB";
                    objA.layer = gameObject.layer;
                    objB.layer = gameObject.layer;
                    objA.transform.SetParent(transform, false);
                    objB.transform.SetParent(transform, false);
                    HalfSphereA = objA.AddComponent<SC_PlanetStructure_LayerSphere>();
                    HalfSphereB = objB.AddComponent<SC_PlanetStructure_LayerSphere>();
                    HalfSphereA.meshType = SC_PlanetStructure_LayerSphere.MeshType.HalfSphereA;
                    HalfSphereB.meshType = SC_PlanetStructure_LayerSphere.MeshType.HalfSphereB;
                    HalfSphereA.CreateSphere();
                    HalfSphereB.CreateSphere();
                    break;
                }
            default:
                break;
        }

        LoadMaterials();
    }
    public void ClearSpheres()
    {
        SaveMaterials();
        List<Transform> destr = new List<Transform>();
        // Children are copied to a list first because destroying them while enumerating the
        // transform would disturb the loop. Every child is destroyed, not only the spheres.
        foreach (Transform child in transform)
            destr.Add(child);
        foreach (Transform child in destr)
            DestroyImmediate(child.gameObject);
    }
    public void SaveMaterials()
    {
        // After DestroyImmediate, HalfSphereA compares equal to null under Unity's object
        // equality, so a repeated clear keeps the materials saved earlier.
        if(HalfSphereA != null)
            SavedMaterials = HalfSphereA.SaveMaterials();
    }
    public void LoadMaterials()
    {
        if (HalfSphereA != null)
        {
            HalfSphereA.LoadMaterials(SavedMaterials);
            if (HalfSphereB != null)
                HalfSphereB.LoadMaterials(SavedMaterials);
        }
    }

    public void SetLOD(int _LOD)
    {
        if (LOD == _LOD)
            return;
        LOD = _LOD;
        if (HalfSphereA != null)
            HalfSphereA.SetLOD(LOD);
        if (HalfSphereB != null)
            HalfSphereB.SetLOD(LOD);
    }
}

/*
 * Builds a cut-away planet model from nested layer shells scaled by cumulative weight and two
 * copies of the body's surface sphere. It then animates an opening that turns each layer's second
 * half and slides one surface copy aside. CreateLayerModels is the entry point: it clears old
 * meshes after saving their materials, sizes the layers, computes per-layer angles, builds the
 * body spheres and requests LOD 3. UpdateOnChange picks the LOD from the on-screen size.
 * OpenBodyTween and the two Set...OpenPercent methods share layersOpenPercent, layerRotations and
 * BodySphereB.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SC_PlanetStructure_Body : ObjectViewUpdater
{
    public SolarBody BodySource;
    public SC_PlanetStructure_Layer[] Layers;
    [HideInInspector]
    public CubeSphere BodySphereA;
    [HideInInspector]
    public CubeSphere BodySphereB;
    public Material SavedBodyCutMaterial;

    public List<float> layerRotations = new List<float>();
    public int LOD = -2;
    public void CreateLayerModels()
    {
        ClearLayerModels();
        if (Layers == null)
            return;
        // The summed weights normalise the shell scales below; each layer's scale is its
        // cumulative weight over this total.
        float totalWeight = 0;
        for (int i = 0; i < Layers.Length; i++)
            totalWeight += Layers[i].Weight;
        // Index of the last layer with positive weight; the build loop stops before it, so that
        // layer and any after it get no scale or spheres here.
        int lastLayerId = 0;
        for (int i = 0; i < Layers.Length; i++)
            if (Layers[i].Weight > 0)
                lastLayerId = i;
        float lerp = 0;
        // Example: weights 1, 2, 0, 3 give a total of 6 and lastLayerId 3, so layers 0 to 2 get
        // scales 1/6, 3/6 and 3/6. Layer 2 has weight 0 and gets no spheres. Layer 0 is the only
        // single sphere; later layers are split into two halves.
        for (int i = 0; i < lastLayerId; i++)
        {
            if (i == 0)
                Layers[i].meshType = SC_PlanetStructure_Layer.MeshType.SingleSphere;
            else
                Layers[i].meshType = SC_PlanetStructure_Layer.MeshType.MultiSphere;
            lerp += Layers[i].Weight;
            Layers[i].transform.localScale = Vector3.one * (lerp / totalWeight);
            if (Layers[i].Weight > 0)
                Layers[i].CreateSpheres();
        }
        layerRotations.Clear();
        for (int i = 0; i < Layers.Length; i++)
            layerRotations.Add(0);
        int k = 0;
        // Layers 1 to lastLayerId-1 get angles that step down from rotStrange by rotStrange2/n.
        // With lastLayerId 4, n is 3 and layers 1, 2 and 3 get 90, 60 and 30 degrees. A single
        // rotating layer (n equal to 1) uses 45 instead of 90.
        int n = lastLayerId - 1;
        float rotStrange = 90;
        float rotStrange2 = 90;
        if (n == 1)
        {
            rotStrange = 45;
            rotStrange2 = 45;
        }
        // If the body model is tilted past 90 degrees on x or z, the angles turn the other way.
        if (Mathf.Abs(Deg.normalize180(BodySource.Model.transform.rotation.eulerAngles.x)) > 90 || Mathf.Abs(Deg.normalize180(BodySource.Model.transform.rotation.eulerAngles.z)) > 90)
        {
            rotStrange *= -1;
            rotStrange2 *= -1;
        }
        for (int i = 1; i < lastLayerId; i++)
        {
            layerRotations[i] = rotStrange - rotStrange2 * ((float)k / (float)n);
            k++;
        }
        CreateBodyModels();
        // New child objects take this object's render layer so they are drawn and culled with the
        // body.
        foreach (Transform tr in GetComponentsInChildren<Transform>(true))
            tr.gameObject.layer = gameObject.layer;
        SetLOD(3);
    }



    List<float> layersOpenPercent = new List<float>();
    List<Tweener> openTweens = new List<Tweener>();

    private void CreateBodyModels()
    {
        // The cut-face material is the saved one if there is one; otherwise it is the side 4
        // material of the outermost layer that has one, which is the cut side of a half sphere.
        Material mat = SavedBodyCutMaterial;
        if (mat == null)
        {
            Material _mat = null;
            for(int i = Layers.Length-1; i >= 0; i--)
            {
                SC_PlanetStructure_Layer Layer = Layers[i];
                if (Layer != null && Layer.HalfSphereA != null && Layer.HalfSphereA.Sides[4] != null)
                {
                    _mat = Layer.HalfSphereA.Sides[4].GetComponent<Renderer>().sharedMaterial;
                    break;
                }
            }
            mat = _mat;
        }
        BodySphereA = Instantiate(BodySource.ModelSphere);
        BodySphereA.transform.SetParent(transform, false);
        BodySphereA.name = BodySource.name + "_SphereA";
        BodySphereA.SetTypeHalf(false, null);
        BodySphereA.transform.localRotation = Quaternion.identity;
        BodySphereA.transform.localScale = Vector3.one;
        BodySphereA.transform.localPosition = Vector3.zero;
        // Both copies put the same material on side 6.
        BodySphereA.Sides[6].GetComponent<Renderer>().sharedMaterial = mat;


        BodySphereB = Instantiate(BodySource.ModelSphere);
        BodySphereB.transform.SetParent(transform, false);
        BodySphereB.name = BodySource.name + "_SphereB";
        BodySphereB.SetTypeHalf(true,BodySphereA);
        BodySphereB.transform.localRotation = Quaternion.identity;
        BodySphereB.transform.localScale = Vector3.one;
        BodySphereB.transform.localPosition = Vector3.zero;
        BodySphereB.Sides[6].GetComponent<Renderer>().sharedMaterial = mat;
        // The second copy starts hidden; SetBodySphereBOpenPercent shows it only while its percent
        // is below 1.
        BodySphereB.gameObject.SetActive(false);
    }

    public void ClearLayerModels()
    {
        // Materials are saved before destruction so that a rebuild reapplies them.
        SaveMaterials();
        if(Layers != null)
            for(int i = 0; i < Layers.Length; i++)
                Layers[i].ClearSpheres();
        if(BodySphereA != null)
            DestroyImmediate(BodySphereA.gameObject);
        if (BodySphereB != null)
            DestroyImmediate(BodySphereB.gameObject);
        BodySphereA = null;
        BodySphereB = null;
    }
    public void SaveMaterials()
    {
        if(BodySphereA != null && BodySphereA.Sides.Length >= 7 && BodySphereA.Sides[6] != null)
        {
            SavedBodyCutMaterial = BodySphereA.Sides[6].GetComponent<Renderer>().sharedMaterial;
        }
        if(Layers != null)
            for(int i = 0; i < Layers.Length; i++)
                Layers[i].SaveMaterials();
    }

    protected override void UpdateOnChange()
    {
        float size = transform.lossyScale.x;
        // camera comes from ObjectViewUpdater; the distance is floored at 0.01 before the pixel
        // size is computed.
        float dist = Vector3.Distance(transform.position, camera.transform.position);
        if (dist < 0.01f)
            dist = 0.01f;
        float px = CameraControl.CameraSphereSizePX(camera, dist, size);
        SetLOD(CubeSphere.GetLODFromScreenSizePX(px));
    }

    public void SetLOD(int _LOD)
    {
        if (LOD == _LOD)
            return;
        LOD = _LOD;
        UpdateLOD();
    }
    /// <summary>
    /// Forwards the LOD to every layer and to both body spheres, so CreateLayerModels must have
    /// built the spheres first.
    /// </summary>
    public void UpdateLOD()
    {
        if (Layers != null)
        {
            for (int i = 0; i < Layers.Length; i++)
            {
                Layers[i].SetLOD(LOD);
            }
        }
        BodySphereA.SetLOD(LOD);
        BodySphereB.SetLOD(LOD);
    }



    public void OpenBodyTween(bool open, bool tween)
    {
        // Running tweens are killed first so that old and new animations don't both drive the same
        // layers.
        for (int i = 0; i < openTweens.Count; i++)
            openTweens[i].Kill();
        openTweens.Clear();

        float endPercent = open ? 1 : 0;

        if (layersOpenPercent == null)
            layersOpenPercent = new List<float>();
        // On the first call, or after the layer count changes, all percents reset to 0 and the
        // change is applied instantly instead of tweened.
        if (layersOpenPercent.Count != Layers.Length)
        {
            layersOpenPercent.Clear();
            for (int i = 0; i < Layers.Length; i++)
                layersOpenPercent.Add(0);
            tween = false;
        }

        if (!tween)
        {
            for (int i = 0; i < Layers.Length; i++)
                SetLayerOpenPercent(endPercent , i);
            bodySphereBOpenPercent = endPercent;
            SetBodySphereBOpenPercent(endPercent);
            return;
        }

        // At 1 the outer copy is hidden and moved aside before the layers start moving.
        SetBodySphereBOpenPercent(1);

        int k = 0;

        // Layers animate outermost first, each over one second, starting at 0.2, 0.7, 1.2 s and so
        // on. Layers without spheres are skipped and take no delay slot.
        for (int i = Layers.Length - 1; i >= 0; i--)
        {
            if (Layers[i].HalfSphereA == null)
                continue;
            // Copy of the index for the closure, since i keeps changing.
            int layerKey = i;

            Tweener tw = DOTween.To(() => layersOpenPercent[layerKey], (float act) =>
            {
                SetLayerOpenPercent(act, layerKey);
            }, endPercent, 1).SetDelay(0.2f + 0.5f * k).SetEase(Ease.InOutQuad);

            openTweens.Add(tw);
            k++;
        }

        if (!open)
        {
            // When closing, the outer copy comes back only after the last-started tween ends,
            // which drives the innermost layer that has spheres.
            if (openTweens.Count > 0)
                openTweens[openTweens.Count - 1].OnComplete(() => SetBodySphereBOpenPercent(0));
            else
                SetBodySphereBOpenPercent(0);
        }


    }

    float bodySphereBOpenPercent;
    public void SetLayerOpenPercent(float percent, int layerKey = -1)
    {
        // A layerKey of -1 applies the percent to every layer.
        if(layerKey == -1)
        {
            for (int i = 0; i < Layers.Length; i++)
            {
                SetLayerOpenPercent(percent, i);
            }
            return;
        }

        layersOpenPercent[layerKey] = percent;
        SC_PlanetStructure_Layer Layer = Layers[layerKey];

        if (Layer.HalfSphereA == null || Layer.HalfSphereB == null)
            return;

        // Half B turns from plus or minus 180 degrees (the sign is taken from the target) to its
        // layer angle. With a target of 60, percent 0 gives 180, 0.5 gives 120 and 1 gives 60.
        Layer.HalfSphereB.transform.localRotation = Quaternion.AngleAxis(Mathf.Lerp((layerRotations[layerKey] >= 0 ? 1 : -1) * 180, layerRotations[layerKey], percent), Vector3.up);

        float offsetLayer = 0;
        // Layers from the second-last down are nudged along the x-z diagonal by 0.01 per step, and
        // layer 0 keeps layer 1's offset. With four layers, layers 2, 1 and 0 get offsets of 0.01,
        // 0.02 and 0.02.
        for (int i = Layers.Length - 2; i >= 0; i--)
        {
            offsetLayer += i == 0 ? 0 : 0.01f;
            Layers[i].transform.localPosition = new Vector3(1,0,1).normalized * offsetLayer;
        }
    }
    public void SetBodySphereBOpenPercent(float percent)
    {
        bodySphereBOpenPercent = percent;
        BodySphereB.gameObject.SetActive(percent < 1);
        // Slides the outer copy up to 2 units along the x-z diagonal; at 0 it sits at the centre
        // and is visible.
        BodySphereB.transform.localPosition = new Vector3(1, 0, 1).normalized * 2 * percent;
    }
}

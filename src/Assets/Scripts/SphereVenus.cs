/*
 * Adds a second set of up to six per-side materials that carry surface diffuse and normal
 * textures, and swaps each side's renderer between that set and the base materials.
 * CreateMaterials builds the set, LoadTexturesFinished fills it from the load queue's surface
 * textures, and UnloadTextures clears it before the base unload runs. SetTextureSurface applies
 * whichever set isSurface names. Both creation and loading end with a forced SetTextureSurface, so
 * renderers pick up the new material instances even when the flag itself did not change.
 */
using System;
using UnityEngine;

public class SphereVenus : SphereBody
{
    public Material[] materialsSurface;
    public bool       isSurface;

    public override void CreateMaterials() {
        base.CreateMaterials();

        // The array always has six slots whatever Sides holds; a null side or a side past the
        // sixth gets no surface material, and its slot stays null.
        materialsSurface = new Material[6];
        for (int s = 0; s < Sides.Length && s < 6; s++)
            if (Sides[s] != null) {
                materialsSurface[s] = new Material(Control.A.solarSystem.DefaultPlanetShader);
                if (materialsSurface[s].HasProperty("_Glossiness")) materialsSurface[s].SetFloat("_Glossiness", 0.5f);
            }
        SetTextureSurface(isSurface, true);
    }

    public override void LoadTexturesFinished() {
        base.LoadTexturesFinished();

        Texture[] tDiff = loadQueue.GetTex6(bundleName, BodyBundleLoader.Tex6.Type.DiffuseSurface);
        Texture[] tNorm = loadQueue.GetTex6(bundleName, BodyBundleLoader.Tex6.Type.NormalSurface);
        for (int s = 0; s < materials.Length; s++)
            if (materialsSurface[s] != null) {
                // A missing diffuse set leaves the main texture null rather than skipping the
                // assignment.
                if (materialsSurface[s].HasProperty("_MainTex")) materialsSurface[s].SetTexture("_MainTex", tDiff == null ? null : tDiff[s]);
                // The normal branch is chosen on every load. With normal textures, the bump map,
                // the NormalStrength scale and the _NORMALMAP keyword are all set; without them
                // the map and keyword are cleared, so a normal map from an earlier load is not
                // kept.
                if (tNorm != null) {
                    if (materialsSurface[s].HasProperty("_BumpMap")) materialsSurface[s].SetTexture("_BumpMap", tNorm[s]);
                    if (materialsSurface[s].HasProperty("_BumpScale")) materialsSurface[s].SetFloat("_BumpScale", NormalStrength);
                    materialsSurface[s].EnableKeyword("_NORMALMAP");
                } else {
                    if (materialsSurface[s].HasProperty("_BumpMap")) materialsSurface[s].SetTexture("_BumpMap", null);
                    materialsSurface[s].DisableKeyword("_NORMALMAP");
                }
            }

        SetTextureSurface(isSurface, true);
    }

    public override void UnloadTextures() {
        if (materialsSurface != null)
            for (int s = 0; s < materialsSurface.Length; s++)
                if (materialsSurface[s] != null) {
                    if (materialsSurface[s].HasProperty("_MainTex")) materialsSurface[s].SetTexture("_MainTex", null);
                    if (materialsSurface[s].HasProperty("_BumpMap")) materialsSurface[s].SetTexture("_BumpMap", null);
                    materialsSurface[s].DisableKeyword("_NORMALMAP");
                }
        // Surface textures are detached first, and then the base class unloads.
        base.UnloadTextures();
    }

    public void SetTextureSurface(bool v, bool force = false) {
        // force skips the early return. The flag alone cannot show that the material instances
        // behind it were rebuilt or retextured.
        if (isSurface == v && !force) return;
        isSurface = v;
        if (v) {
            for (int s = 0; s < Sides.Length && s < 6; s++)
                if (Sides[s] != null) Sides[s].GetComponent<Renderer>().material = materialsSurface[s];
        } else {
            for (int s = 0; s < Sides.Length && s < 6; s++)
                if (Sides[s] != null) Sides[s].GetComponent<Renderer>().material = materials[s];
        }
    }
}

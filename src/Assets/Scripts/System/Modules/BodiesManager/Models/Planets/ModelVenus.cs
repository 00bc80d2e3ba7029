/*
 * Gives a planet model a second set of six surface materials and switches each side's renderer
 * between those and the base materials. CreateMaterials builds the surface set after the base set.
 * Texture loading fills each surface material's diffuse and normal maps and re-applies the current
 * choice, and unloading clears them before the base unload. The isSurface flag records which set
 * is shown and is forced back onto the renderers after materials or textures change.
 */
using UnityEngine;



namespace DrariFen
{
    public class ModelVenus : ModelPlanet
    {
        public Material[] materialsSurface = null;

        bool isSurface = false;

        protected override void CreateMaterials()
        {
            // Returns early once materials exist, so the surface set is created only once.
            if (materialsCreated)
                return;

            base.CreateMaterials();

            materialsSurface = new Material[6];
            for (int i = 0; i < 6; i++) {
                // The surface materials use the base shader; glossiness 0.5 is set only where the
                // shader has that property.
                materialsSurface[i] = new Material(shader);
                if (materialsSurface[i].HasProperty("_Glossiness"))
                    materialsSurface[i].SetFloat("_Glossiness", 0.5f);
            }


            // Forced so that new renderers point at the current set even when isSurface has not
            // changed.
            SetTextureSurface(isSurface, true);

        }



        protected override void LoadTexturesFinished()
        {
            base.LoadTexturesFinished();

            // Both arrays are indexed like the materials and sides, so face i gets diff[i] and
            // normal[i].
            Texture[] diff = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.DiffuseSurface);
            Texture[] normal = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.NormalSurface);

            for ( int i = 0; i < materialsSurface.Length; i++) {
                if (materialsSurface[i] == null)
                    continue;
                if (materialsSurface[i].HasProperty("_MainTex"))
                    materialsSurface[i].SetTexture("_MainTex", diff != null ? diff[i] : null);

                // With normal maps present, the map, its strength and the _NORMALMAP keyword are
                // set together. Without them, the map is cleared and the keyword turned off so the
                // shader skips normal mapping.
                if (normal != null) {
                    if (materialsSurface[i].HasProperty("_BumpMap"))
                        materialsSurface[i].SetTexture("_BumpMap", normal[i]);
                    if (materialsSurface[i].HasProperty("_BumpScale"))
                        materialsSurface[i].SetFloat("_BumpScale", normalStrength);

                    materialsSurface[i].EnableKeyword("_NORMALMAP");
                }
                else {
                    if (materialsSurface[i].HasProperty("_BumpMap"))
                        materialsSurface[i].SetTexture("_BumpMap", null);
                    materialsSurface[i].DisableKeyword("_NORMALMAP");
                }
            }

            // Re-applied so the renderers show the materials that now have their textures.
            SetTextureSurface(isSurface, true);
        }

        protected override void UnloadTextures()
        {
            if (materialsSurface != null) {
                for (int i = 0; i < materialsSurface.Length; i++) {
                    if (materialsSurface[i] == null)
                        continue;

                    if (materialsSurface[i].HasProperty("_MainTex"))
                        materialsSurface[i].SetTexture("_MainTex", null);

                    if (materialsSurface[i].HasProperty("_BumpMap"))
                        materialsSurface[i].SetTexture("_BumpMap", null);
                    materialsSurface[i].DisableKeyword("_NORMALMAP");
                }
            }

            base.UnloadTextures();
        }




        /// <summary>
        /// Only the first six sides are switched, and side i gets materialsSurface[i] or
        /// materials[i]. The force flag re-applies the choice even when it has not changed.
        /// </summary>
        public void SetTextureSurface(bool v, bool force = false)
        {
            if (isSurface == v && !force)
                return;
            isSurface = v;
            if (sides != null) {
                for (int i = 0; i < sides.Length && i < 6; i++) {
                    if (sides[i] != null) {
                        var r = sides[i].GetComponent<Renderer>();
                        r.material = v ? materialsSurface[i] : materials[i];
                    }
                }
            }

        }

        public bool IsTextureSurface()
        {
            return isSurface;
        }
    }
}

/*
 * Sets up the Earth's six materials and fills them when the body textures finish loading. There
 * are diffuse, night, normal and specular sets, each holding one texture per material. Every map
 * either gets its texture and turns on its shader keyword, or is cleared and has the keyword
 * turned off, so a missing set never leaves a stale texture or variant. Loading also passes the
 * cloud cubemap to the cloud sphere and refreshes the atmosphere; unloading clears everything
 * before the base class runs.
 */
using UnityEngine;

namespace DrariFen
{
    public class ModelEarth : ModelPlanet
    {
        protected override void CreateMaterials()
        {
            // Built once; later calls keep the same materials so loaded textures are not lost.
            if (materialsCreated)
            {
                return;
            }

            materialsCreated = true;

            // One material per index, matching the per-index textures in each loaded set.
            materials = new Material[6];
            for (int cc = 0; cc < 6; ++cc)
            {
                // 150/255 ≈ 0.59, a mid grey that tints the diffuse texture.
                float rr = 150.0f / 255.0f;

                materials[cc] = new Material(shader);
                materials[cc].SetColor("_Color", new Color(rr, rr, rr));

                materials[cc].SetColor("_SpecColor", new Color(140.0f / 255.0f, 132.0f / 255.0f, 66.0f / 255.0f));
                materials[cc].SetFloat("_Shininess", 0.4f);
                materials[cc].SetFloat("_Divide",    0.0f);
                materials[cc].SetFloat("_Sharpness", 3.0f);
                // The normal-map strength comes from the inherited normalStrength when the
                // materials are built.
                materials[cc].SetFloat("_BumpScale", normalStrength);

            }
        }

        //---------------------------------------------

        protected override void LoadTexturesFinished()
        {
            // Each set is indexed by material index, so a non-null set needs an entry for each of
            // the six materials.
            Texture[] t1 = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.Diffuse);
            Texture[] t2 = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.DiffuseNight);
            Texture[] t3 = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.Normal);
            Texture[] t4 = loadQueue.GetTex6(loadID, BodyBundleLoader.Tex6.Type.Specular);

            for (int cc = 0; cc < materials.Length; cc++)
            {
                if (materials[cc] == null)
                    continue;

                if (t1 != null)
                {
                    if (materials[cc].HasProperty("_MainTex"))
                    {
                        materials[cc].SetTexture("_MainTex", t1[cc]);
                    }
                }
                else
                {
                    if (materials[cc].HasProperty("_MainTex"))
                    {
                        materials[cc].SetTexture("_MainTex", null);
                    }
                }

                if (t2 != null)
                {
                    if (materials[cc].HasProperty("_Illum"))
                    {
                        materials[cc].SetTexture("_Illum", t2[cc]);
                    }
                    // The keyword is switched even when the shader lacks the texture property, so
                    // the variant always matches whether a set was loaded.
                    materials[cc].EnableKeyword("_EMISSION");
                }
                else
                {
                    if (materials[cc].HasProperty("_Illum"))
                    {
                        materials[cc].SetTexture("_Illum", null);
                    }
                    materials[cc].DisableKeyword("_EMISSION");
                }

                if (t4 != null)
                {
                    if (materials[cc].HasProperty("_SpecMap"))
                    {
                        materials[cc].SetTexture("_SpecMap", t4[cc]);
                    }
                    materials[cc].EnableKeyword("_SPECGLOSSMAP");
                }
                else
                {
                    if (materials[cc].HasProperty("_SpecMap"))
                    {
                        materials[cc].SetTexture("_SpecMap", null);
                    }
                    materials[cc].DisableKeyword("_SPECGLOSSMAP");
                }

                if (t3 != null)
                {
                    if (materials[cc].HasProperty("_BumpMap"))
                    {
                        materials[cc].SetTexture("_BumpMap", t3[cc]);
                    }
                    materials[cc].EnableKeyword("_NORMALMAP");
                }
                else
                {
                    if (materials[cc].HasProperty("_BumpMap"))
                    {
                        materials[cc].SetTexture("_BumpMap", null);
                    }
                    materials[cc].DisableKeyword("_NORMALMAP");
                }
            }

            // The cloud texture is looked up by the key "cld" and cast to a Cubemap.
            var rendererCloudsphere = (Cubemap)loadQueue.GetTex1(loadID, "cld");

            // Runs before cloudsphere and atmosphere are read, so they hold their current values.
            CheckComponents();

            if (cloudsphere != null)
            {
                cloudsphere.MainTex = rendererCloudsphere;
                cloudsphere.UpdateMaterial();
            }

            if (atmosphere != null)
            {
                atmosphere.ApplyInnerMaterial();
            }
        }
        /// <summary>
        /// Undoes what LoadTexturesFinished set: every map is cleared and its keyword turned off,
        /// and the clouds lose their texture.
        /// </summary>
        protected override void UnloadTextures()
        {
            if (materials != null)
            {
                for (int cc = 0; cc < materials.Length; cc++)
                {
                    if (materials[cc] == null)
                        continue;

                    if (materials[cc].HasProperty("_MainTex"))
                    {
                        materials[cc].SetTexture("_MainTex", null);
                    }

                    if (materials[cc].HasProperty("_Illum"))
                    {
                        materials[cc].SetTexture("_Illum", null);
                    }
                    materials[cc].DisableKeyword("_EMISSION");

                    if (materials[cc].HasProperty("_BumpMap"))
                    {
                        materials[cc].SetTexture("_BumpMap", null);
                    }
                    materials[cc].DisableKeyword("_NORMALMAP");

                    if (materials[cc].HasProperty("_SpecMap"))
                    {
                        materials[cc].SetTexture("_SpecMap", null);
                    }
                    materials[cc].DisableKeyword("_SPECGLOSSMAP");
                }
            }

            if (cloudsphere != null)
            {
                cloudsphere.MainTex = null;
                cloudsphere.UpdateMaterial();
            }

            // The base class runs last, after nothing here refers to the textures any more.
            base.UnloadTextures();
        }
    }
}

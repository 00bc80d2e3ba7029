/*
 * Extends the planet model for stars: it colours the star from one temperature percent and drives
 * optional SgtCorona and SgtProminence components. SetColorFromPercent builds a five-key gradient
 * from the static layer gradients that InitColors creates once. It bakes that gradient into a
 * 128x1 texture set as _GradientMap on every material, and it tints the prominence, the corona and
 * colorFlare. UpdateEffects turns the corona and prominence on or off when their wanted state
 * changes. The corona uses the current LOD mesh as its outer mesh and the side renderers as inner
 * renderers. Texture loading and unloading also set and clear the prominence texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DrariFen.Stars;
using YKUnityAddittions;

namespace DrariFen
{
    public class ModelStar : ModelPlanet
    {
        public Gradient gradient = new Gradient();

        /// <summary>
        /// NaN means no colour has been applied yet. Because NaN equals nothing, the first
        /// SetColorFromPercent call always goes through.
        /// </summary>
        [NonSerialized]
        public float colorPercent = float.NaN;

        /// <summary>
        /// Set from the lens gradient on each colour change; white until the first one.
        /// </summary>
        [NonSerialized]
        public Color colorFlare = Color.white;

        protected SgtCorona corona = null;
        protected SgtProminence prominence = null;

        public bool enableCorona = true;
        public bool enableProminence = true;

        /// <summary>
        /// Created on first use and shared by all materials, so re-baking rewrites the one texture
        /// that every material points at.
        /// </summary>
        Texture2D gradientTexture;
        const int gradientTextureSize = 128;

        /// <summary>
        /// Both getters run CheckComponents first so the component fields are looked up before they
        /// are returned.
        /// </summary>
        public SgtCorona GetCorona()
        {
            CheckComponents();
            return corona;
        }

        public SgtProminence GetProminence()
        {
            CheckComponents();
            return prominence;
        }


        public override string loadID
        {
            get {
                return "star";
            }
        }

        /// <summary>
        /// Once componentsChecked is true, the lookup is skipped. Otherwise the corona and
        /// prominence are fetched from this GameObject after the base lookup.
        /// </summary>
        protected override void CheckComponents()
        {
            if (componentsChecked)
                return;

            base.CheckComponents();

            corona = GetComponent<SgtCorona>();
            prominence = GetComponent<SgtProminence>();
        }


        /// <summary>
        /// Requires a created mesh and LOD meshes because UpdateCorona indexes mesh1LODs[lod] when
        /// the corona is enabled.
        /// </summary>
        protected virtual bool coronaShouldBeEnabled
        {
            get {
                return (
                    corona != null
                    && enableCorona
                    && meshCreated
                    && mesh1LODs != null
                );
            }
        }

        protected virtual bool prominenceShouldBeEnabled
        {
            get {
                return (
                    prominence != null
                    && enableProminence
                    && meshCreated
                );
            }
        }



        /// <summary>
        /// A component is updated only when its enabled state differs from the wanted state, or
        /// when forceUpdate is true, so repeated calls with no change do nothing.
        /// </summary>
        public override void UpdateEffects(bool forceUpdate = false)
        {
            base.UpdateEffects(forceUpdate);

            if (corona != null && (corona.enabled != coronaShouldBeEnabled || forceUpdate)) {
                UpdateCorona();
            }
            if (prominence != null && (prominence.enabled != prominenceShouldBeEnabled || forceUpdate)) {
                UpdateProminence();
            }
        }

        private void UpdateCorona()
        {
            CheckComponents();
            if (corona == null)
                return;

            corona.enabled = coronaShouldBeEnabled;
            // Nothing more is set up while the corona is disabled.
            if (corona.enabled == false)
                return;

            // The outer mesh list is rebuilt only when it is not exactly one entry equal to the
            // current LOD mesh, for example after the LOD index changes.
            var lod0 = mesh1LODs[lod];
            if (corona.OuterMeshes == null || corona.OuterMeshes.Count != 1 || corona.OuterMeshes[0] != lod0) {
                if (corona.OuterMeshes == null) {
                    corona.OuterMeshes = new List<Mesh>() { lod0 };
                }
                else {
                    corona.OuterMeshes.Clear();
                    corona.OuterMeshes.Add(lod0);
                }
                corona.UpdateOuters();
                // UpdateOuters runs first because it creates the outer objects; the first one is
                // then renamed.
                corona.Outers[0].gameObject.name = "Corona";
            }

            // The inner renderers are rebuilt when the count differs from sides or the first entry
            // is not the first side's renderer. On rebuild, each side renderer is removed from the
            // corona before the list is cleared, then every non-null side is added again.
            if (corona.InnerRenderers == null || corona.InnerRenderers.Count != sides.Length || corona.InnerRenderers[0] != sides[0].GetComponent<MeshRenderer>()) {
                if (corona.InnerRenderers == null) {
                    corona.InnerRenderers = new List<MeshRenderer>();
                }
                else {
                    for (int i = 0; i < sides.Length; i++) {
                        if (sides[i] != null)
                            corona.RemoveRenderer(sides[i].GetComponent<MeshRenderer>());
                    }
                    corona.InnerRenderers.Clear();
                }

                for (int i = 0; i < sides.Length; i++) {
                    if (sides[i] != null)
                        corona.AddInnerRenderer(sides[i].GetComponent<MeshRenderer>());
                }
            }
        }



        /// <summary>
        /// The prominence only needs its enabled flag set; it has no mesh wiring.
        /// </summary>
        private void UpdateProminence()
        {
            CheckComponents();
            if (prominence != null)
                prominence.enabled = prominenceShouldBeEnabled;
        }

        /// <summary>
        /// color texture based on temperature
        /// </summary>
        public void UpdateGradient()
        {
            // Every material gets the same shared gradient texture; with no materials this does
            // nothing.
            if (materials != null) {
                foreach (Material material in materials) {
                    UpdateGradient(material);
                }
            }
        }

        /// <summary>
        /// After the base textures load, the prominence gets its "prominence" texture from the load
        /// queue. The gradient is then re-baked into the materials.
        /// </summary>
        protected override void LoadTexturesFinished()
        {
            base.LoadTexturesFinished();

            if (prominence != null) {
                prominence.MainTex = loadQueue.GetTex1(loadID, "prominence");
                prominence.UpdateMaterial();
            }

            UpdateGradient();
        }

        protected override void UnloadTextures()
        {
            // The prominence texture is cleared before the base unload runs.
            if (prominence != null)
            {
                prominence.MainTex = null;
                prominence.UpdateMaterial();
            }

            base.UnloadTextures();
        }


        // /////////////////////////////////////////////////////////////////////

        /// <summary>
        /// sets star color based on data from database.
        /// </summary>
        /// <param name="colorIndex">color index</param>
        /// <param name="specType">spectral type</param>
        public void SetColorFromStarData(float colorIndex, string specType)
        {
            // Parses the spectral type string, then follows the same path as the SpectralClass
            // overload.
            float colorIndexPercent = SpectralClass.GetColorIndexPercent(colorIndex, SpectralClass.Parse(specType));
            SetColorFromPercent(colorIndexPercent);
        }

        /// <summary>
        /// sets star color based on data from database.
        /// </summary>
        /// <param name="colorIndex">color index</param>
        /// <param name="specClass">spectral class</param>
        public void SetColorFromStarData(float colorIndex, SpectralClass specClass)
        {
            float colorIndexPercent = SpectralClass.GetColorIndexPercent(colorIndex, specClass);
            SetColorFromPercent(colorIndexPercent);
        }

        /// <summary>
        /// color for Sun
        /// </summary>
        public void SetColorSun()
        {
            // A third of the way along the gradients, which sits on their 2/6 key; the same value
            // stands in for NaN below.
            SetColorFromPercent((float)1/3);
        }

        /// <summary>
        /// color from percent 0..1
        /// where 1.0 = approx. 40000K - hot massive class O star
        /// </summary>
        public void SetColorFromPercent(float percent)
        {
            // NaN input is replaced with the Sun value, so this method always applies a real
            // percent.
            if (float.IsNaN(percent)) {
                percent = (float)1 / 3;
            }

            // Setting the same percent again leaves the gradient, texture and effect colours as
            // they are.
            if (colorPercent == percent)
                return;

            colorPercent = percent;

            if (!float.IsNaN(colorPercent)) {
                gradient = GetStarGradientFromPercent(colorPercent);
            }
            else {
                // default - unitialized
                gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });
            }

            UpdateGradient();


            CheckComponents();

            // StarGradientCorona is ready at this point because GetStarGradientFromPercent above
            // has run InitColors. The one corona colour tints both the prominence and the corona.
            Color TempColorCorona = StarGradientCorona.Evaluate(colorPercent);

            if (prominence != null) {

                prominence.Color = TempColorCorona;
                prominence.UpdateMaterial();
            }

            if (corona != null) {
                // The density gradient has one colour key and an alpha that rises from 0 to 1
                // along it. UpdateAtmosphereLut then rebuilds the corona lookup from it.
                corona.DensityColor.SetKeys(
                    new GradientColorKey[] {
                        new GradientColorKey(TempColorCorona, 0.0f)
                    },
                    new GradientAlphaKey[] {
                        new GradientAlphaKey(0, 0),
                        new GradientAlphaKey(1, 1)
                    }
                );
                corona.UpdateAtmosphereLut();

            }

            colorFlare = StarGradientLens.Evaluate(colorPercent);
        }

        private void UpdateGradient(Material material)
        {
            // A material without _GradientMap is logged and skipped, and the other materials are
            // still updated.
            if (!material.HasProperty("_GradientMap")) {
                Debug.LogError("material is missing property _GradientMap - is correctly set SpriteGradientMap shader?");
                return;
            }

            if (gradientTexture == null) {
                gradientTexture = new Texture2D(gradientTextureSize, 1);
                gradientTexture.wrapMode = TextureWrapMode.Clamp;
            }

            // Pixel i samples the gradient at i/128, so pixel 0 is at 0 and pixel 127 is at about
            // 0.992; 1.0 itself is never sampled. Clamp wrapping stops the ends from blending into
            // each other.
            for (int i = 0; i < gradientTextureSize; i++) {
                Color color = gradient.Evaluate((float)i / gradientTextureSize);
                gradientTexture.SetPixel(i, 0, color);
            }
            gradientTexture.Apply();
            material.SetTexture("_GradientMap", gradientTexture);
        }





        // precomputed black-white body (planet, comet) textures, gradients are defined in relation to the temperature one on the other.

        static Gradient[] StarGradientBWTexture;

        static Gradient StarGradientCorona;
        static Gradient StarGradientLens;

        static bool initColorsDone = false;

        /// <summary>
        /// Runs once per process. It builds five layer gradients plus the corona and lens
        /// gradients, each keyed at 0, 2/6, 4/6, 5/6 and 1 along the temperature percent.
        /// </summary>
        public static void InitColors()
        {
            if (initColorsDone)
                return;

            initColorsDone = true;

            // The array order sets the result: GetStarGradientFromPercent places layer i at
            // position i/4 of the star gradient.
            StarGradientBWTexture = new Gradient[5];

            // halo
            StarGradientBWTexture[0] = new Gradient();
            StarGradientBWTexture[0].SetKeys(new GradientColorKey[] {
                new GradientColorKey(new Color(150/255.0f,10/255.0f,10/255.0f), 0.0f / 6),
                new GradientColorKey(new Color(150/255.0f,10/255.0f,10/255.0f), 2.0f / 6),
                new GradientColorKey(new Color(145/255.0f,150/255.0f,150/255.0f), 4.0f / 6),
                new GradientColorKey(new Color(45/255.0f,110/255.0f,150/255.0f), 5.0f / 6),
                new GradientColorKey(new Color(65/255.0f,55/255.0f,230/255.0f), 6.0f / 6)
            }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });

            // bulge
            StarGradientBWTexture[1] = new Gradient();
            StarGradientBWTexture[1].SetKeys(new GradientColorKey[] {
                new GradientColorKey(new Color(215/255.0f,40/255.0f, 0/255.0f), 0.0f / 6),
                new GradientColorKey(new Color(255/255.0f,105/255.0f,0/255.0f), 2.0f / 6),
                new GradientColorKey(new Color(175/255.0f,190/255.0f,190/255.0f), 4.0f / 6),
                new GradientColorKey(new Color(110/255.0f,180/255.0f,210/255.0f), 5.0f / 6),
                new GradientColorKey(new Color(125/255.0f,120/255.0f,240/255.0f), 6.0f / 6)
            }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });

            // disk
            StarGradientBWTexture[2] = new Gradient();
            StarGradientBWTexture[2].SetKeys(new GradientColorKey[] {
                new GradientColorKey(new Color(255/255.0f,95/255.0f, 0/255.0f), 0.0f / 6),
                new GradientColorKey(new Color(255/255.0f,190/255.0f,70/255.0f), 2.0f / 6),
                new GradientColorKey(new Color(210/255.0f,230/255.0f,230/255.0f), 4.0f / 6),
                new GradientColorKey(new Color(175/255.0f,235/255.0f,255/255.0f), 5.0f / 6),
                new GradientColorKey(new Color(175/255.0f,175/255.0f,255/255.0f), 6.0f / 6)
            }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });

            // spiral arms
            StarGradientBWTexture[3] = new Gradient();
            StarGradientBWTexture[3].SetKeys(new GradientColorKey[] {
                new GradientColorKey(new Color(255/255.0f,170/255.0f,70/255.0f), 0.0f / 6),
                new GradientColorKey(new Color(255/255.0f,245/255.0f,120/255.0f), 2.0f / 6),
                new GradientColorKey(new Color(230/255.0f,240/255.0f,240/255.0f), 4.0f / 6),
                new GradientColorKey(new Color(215/255.0f,245/255.0f,255/255.0f), 5.0f / 6),
                new GradientColorKey(new Color(225/255.0f,230/255.0f,255/255.0f), 6.0f / 6)
            }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });

            // filaments
            StarGradientBWTexture[4] = new Gradient();
            StarGradientBWTexture[4].SetKeys(new GradientColorKey[] {
                new GradientColorKey(new Color(255/255.0f,245/255.0f,140/255.0f), 0.0f / 6),
                   new GradientColorKey(new Color(255/255.0f,255/255.0f,255/255.0f), 2.0f / 6),
                   new GradientColorKey(new Color(255/255.0f,255/255.0f,255/255.0f), 4.0f / 6),
                   new GradientColorKey(new Color(255/255.0f,255/255.0f,255/255.0f), 5.0f / 6),
                   new GradientColorKey(new Color(255/255.0f,255/255.0f,255/255.0f), 6.0f / 6)
               }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });

            // corona
            StarGradientCorona = new Gradient();
            StarGradientCorona.SetKeys(new GradientColorKey[] {
                new GradientColorKey(new Color(255/255.0f,110/255.0f,0/255.0f), 0.0f / 6),
                new GradientColorKey(new Color(255/255.0f,170/255.0f,0/255.0f), 2.0f / 6),
                new GradientColorKey(new Color(235/255.0f,255/255.0f,255/255.0f), 4.0f / 6),
                new GradientColorKey(new Color(150/255.0f,230/255.0f,255/255.0f), 5.0f / 6),
                new GradientColorKey(new Color(150/255.0f,155/255.0f,255/255.0f), 6.0f / 6)
            }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });

            // lens flare
            StarGradientLens = new Gradient();
            StarGradientLens.SetKeys(new GradientColorKey[] {
                new GradientColorKey(new Color(70/255.0f,15/255.0f,15/255.0f), 0.0f / 6),
                new GradientColorKey(new Color(255/255.0f,195/255.0f,145/255.0f), 2.0f / 6),
                new GradientColorKey(new Color(150/255.0f,170/255.0f,170/255.0f), 4.0f / 6),
                new GradientColorKey(new Color(90/255.0f,170/255.0f,210/255.0f), 5.0f / 6),
                new GradientColorKey(new Color(135/255.0f,190/255.0f,255/255.0f), 6.0f / 6)
            }, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });
        }
        /// <summary>
        /// Example: percent 1/3 evaluates each of the five layer gradients at its 2/6 key and
        /// places those colours at 0, 0.25, 0.5, 0.75 and 1. NaN returns null, and values outside
        /// 0..1 are clamped, so 1.5 acts as 1.
        /// </summary>
        static Gradient GetStarGradientFromPercent(float gradientPercent)
        {
            if (float.IsNaN(gradientPercent))
                return null;

            InitColors();

            gradientPercent = Mathf.Clamp01(gradientPercent);

            var TempColorKeys = new GradientColorKey[5];

            for (int i = 0; i < 5; i++) {
                TempColorKeys[i] = new GradientColorKey(StarGradientBWTexture[i].Evaluate(gradientPercent), (float)i / (5 - 1));
            }

            Gradient grad = new Gradient();
            grad.SetKeys(TempColorKeys, new GradientAlphaKey[] { new GradientAlphaKey(1, 0) });

            return grad;
        }
    }
}

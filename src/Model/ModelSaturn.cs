/*
 * Saturn variant of the planet model. After the base build it makes every side cast and receive
 * shadows and, when the shadow layer and both shadow components all exist, enables them and
 * registers the side renderers with the shadow layer. It also loads a ring texture from the same
 * bundle and clears it again before unloading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace DrariFen
{
    /// <summary>
    /// Planetary body 3D model.
    /// Has shadows.
    /// </summary>
    public class ModelSaturn : ModelPlanet
    {
        /// <summary>
        /// Feeds the enabled flag of all three shadow components; nothing shown changes it from
        /// true.
        /// </summary>
        private bool _ringShadowsEnabled = true;

        public override void Create()
        {
            base.Create();

            for (int i = 0; i < sides.Length && i < 6; i++) {
                if (sides[i] != null) {
                    Renderer rend = sides[i].GetComponent<Renderer>();
                    rend.shadowCastingMode = ShadowCastingMode.On;
                    rend.receiveShadows = true;
                }
            }

            CheckComponents();
            if (shadowLayer != null && ringShadowOnSphere != null && sphereShadowOnRing != null) {
                shadowLayer.enabled = _ringShadowsEnabled;
                ringShadowOnSphere.enabled = _ringShadowsEnabled;
                sphereShadowOnRing.enabled = _ringShadowsEnabled;
                if (_ringShadowsEnabled) {
                    // The shadow layer's renderer list is rebuilt only when its length or first
                    // entry does not match the current sides.
                    if (shadowLayer.Renderers == null || shadowLayer.Renderers.Count != sides.Length || shadowLayer.Renderers[0] != sides[0].GetComponent<MeshRenderer>()) {
                        if (shadowLayer.Renderers == null) {
                            shadowLayer.Renderers = new List<MeshRenderer>();
                        } else {
                            shadowLayer.Renderers.Clear();
                        }
                        for (int i = 0; i < sides.Length; i++) {
                            if (sides[i] != null) {
                                shadowLayer.Renderers.Add(sides[i].GetComponent<MeshRenderer>());
                                // ApplyMaterial runs after each renderer is added, so the last
                                // call covers the whole list.
                                shadowLayer.ApplyMaterial();
                            }
                        }
                    }
                }
            }
        }

        protected override void LoadTexturesFinished()
        {
            base.LoadTexturesFinished();

            if (ring != null) {
                // The ring texture is looked up by the "ring" name in the planet's own bundle once
                // loading finishes.
                ring.MainTex = loadQueue.GetTex1(loadID, "ring");
                ring.UpdateMaterial();
            }
        }

        protected override void UnloadTextures()
        {
            // The ring texture is cleared before the base unloads the bundle queue.
            if (ring != null) {
                ring.MainTex = null;
                ring.UpdateMaterial();
            }

            base.UnloadTextures();
        }
    }
}

/*
 * Extends the planet model so that, after the base textures load, the ring gets its "ring" texture
 * from the load queue. The ring texture is cleared again before the base textures unload.
 */
using UnityEngine;

namespace DrariFen
{
    public class ModelUranus : ModelPlanet
    {
        protected override void LoadTexturesFinished()
        {
            base.LoadTexturesFinished();

            if (ring != null) {
                ring.MainTex = loadQueue.GetTex1(loadID, "ring");
                ring.UpdateMaterial();
            }
        }


        protected override void UnloadTextures()
        {
            if (ring != null)
            {
                ring.MainTex = null;
                ring.UpdateMaterial();
            }

            base.UnloadTextures();
        }
    }
}

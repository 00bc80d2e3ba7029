/*
 * Renders each reflection probe under this object into its own cubemap render texture on request,
 * hiding a set of objects while the renders are issued. Each frame afterwards, every finished
 * cubemap is assigned to its probe as its custom baked texture. RenderReflections must run first,
 * because it allocates the textures and render IDs that Update relies on; Update does nothing
 * until then.
 */
using UnityEngine;

namespace DrariFen
{
    public class ReflectionProbesControl : MonoBehaviour
    {
        public GameObject[] hideInReflection;
        public ReflectionProbe[] probes;
        /// <summary>
        /// One cubemap per probe, allocated on the first render and reused afterwards. Indices
        /// match those in probes.
        /// </summary>
        private RenderTexture[] textures;
        private int[] renderIDs;

        /// <summary>
        /// Edge length of each cubemap face in pixels. Each cubemap also gets a 16-bit depth
        /// buffer.
        /// </summary>
        private int textureSize = 256;

        /// <summary>
        /// Empty camera callbacks that subclasses can override.
        /// </summary>
        public virtual void OnPreRender()
        {
        }

        public virtual void OnPostRender()
        {
        }

        // ----------------------------------------------------------------------
        // Render reflections
        // ----------------------------------------------------------------------
        public void RenderReflections()
        {
            // When no probes are assigned, the probes on this object and its children are used.
            if (probes == null || probes.Length == 0)
                probes = GetComponentsInChildren<ReflectionProbe>();

            if (probes == null || probes.Length == 0)
                return;

            if (textures == null)
            {
                textures = new RenderTexture[probes.Length];
                for (int i = 0; i < probes.Length; i++)
                {
                    textures[i] = new RenderTexture(textureSize, textureSize, 16, RenderTextureFormat.ARGB32);
                    textures[i].dimension = UnityEngine.Rendering.TextureDimension.Cube;
                }
            }

            if (renderIDs == null)
            {
                renderIDs = new int[probes.Length];
            }

            // Saved hidden visible game objects
            bool[] areActive = null;
            // Active states are saved before hiding, so objects that were already inactive stay
            // inactive after the restore.
            if (hideInReflection != null && hideInReflection.Length > 0)
            {
                areActive = new bool[hideInReflection.Length];
                for (int i = 0; i < hideInReflection.Length; i++)
                {
                    areActive[i] = hideInReflection[i].activeSelf;
                    hideInReflection[i].SetActive(false);
                }
            }

            for( int i = 0; i < probes.Length; i++ )
            {
                // Limits each probe to this object's layer; for example, layer 8 gives mask 256.
                probes[i].cullingMask = 1 << this.gameObject.layer;

                // RenderProbe may finish over several frames, so the returned ID is kept for
                // Update to poll.
                renderIDs[i] = probes[i].RenderProbe(textures[i]);
                // check progress
                Debug.Log("i[" + i + "] IsFinishedRendering:" + probes[i].IsFinishedRendering(renderIDs[i]));
            }

            // Restore visible game objects
            if (areActive != null)
            {
                for (int i = 0; i < hideInReflection.Length; i++)
                {
                    hideInReflection[i].SetActive(areActive[i]);
                }
            }
        }

        private void Update()
        {
            if (renderIDs == null || renderIDs.Length == 0)
                return;

            for (int i = 0; i < probes.Length; i++)
            {
                // Polled every frame, so a finished cubemap is assigned again on every frame after
                // it completes.
                if (probes[i].IsFinishedRendering(renderIDs[i]))
                {
                    probes[i].customBakedTexture = textures[i];
                }
            }


            Debug.Log("i[" + 0 + "] IsFinishedRendering:" + probes[0].IsFinishedRendering(renderIDs[0]));
        }
    }
}

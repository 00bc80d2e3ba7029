/*
 * Bakes a Gradient into a gradientMapSize-by-1 lookup texture and assigns it to the _GradientMap
 * property of the renderer's shared material. Every object using that material sees the result.
 * The texture is created on the first call and reused on later calls.
 */
using UnityEngine;

namespace DrariFen.Stars
{
    public class StarGradientMapTexture : MonoBehaviour
    {
        public int gradientMapSize = 128;
        public Gradient gradient;

        Texture2D textureMap;

        public void ApplyGradient()
        {
            var mr = GetComponent<MeshRenderer>();
            var material = mr.sharedMaterial;

            if (gradient == null)
                return;

            if (!material.HasProperty("_GradientMap"))
            {
                Debug.LogError("material is missing property _GradientMap - is correctly set SpriteGradientMapShader?");
                return;
            }

            if (textureMap == null)
            {
                textureMap = new Texture2D(gradientMapSize, 1);
                // Clamp stops lookups outside 0..1 from wrapping to the opposite end.
                textureMap.wrapMode = TextureWrapMode.Clamp;
            }

            for (int i = 0; i < gradientMapSize; i++)
            {
                // Samples at i/size, so with 128 texels the last one holds the gradient at
                // 127/128.
                var c = gradient.Evaluate((float)i / (float)gradientMapSize);

                textureMap.SetPixel(i, 0, c);
            }

            textureMap.Apply();
            material.SetTexture("_GradientMap", textureMap);
        }
    }
}

/*
 * UI Image that recolors a greyscale icon texture through a Gradient. Init runs once, from Awake
 * or from the first SetGradient, and caches each pixel's mean RGB brightness and its alpha.
 * SetGradient maps every cached brightness through the gradient, restores the original alpha, and
 * builds a new sprite from the result. Clear drops all caches and resets initDone, so the next
 * SetGradient reads the texture again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.Stars
{
    public class StarGradientMapIcon : Image
    {
        public Texture2D texture;

        /// <summary>
        /// Arrays parallel to the texture's pixel array, indexed the same way as GetPixels.
        /// </summary>
        float[] textureBrightness;
        float[] textureAlphas;
        Color[] pixelsRemake;
        Texture2D textureRemake;
        Gradient gradient;

        bool initDone = false;

        private void Init()
        {
            if (initDone)
                return;

            initDone = true;

            if (texture == null)
            {
                Debug.LogError("missing texture from StarGradientMapIcon");
                return;
            }

            // GetPixels requires the texture to be readable.
            var pixels = texture.GetPixels();
            textureBrightness = new float[pixels.Length];
            textureAlphas = new float[pixels.Length];

            pixelsRemake = new Color[pixels.Length];
            textureRemake = new Texture2D(texture.width, texture.height);

            for (int i = 0; i < pixels.Length; i++)
            {
                // Brightness is the plain RGB mean, e.g. (1, 0.5, 0) gives 0.5; it becomes the
                // gradient's 0..1 input.
                textureBrightness[i] = (pixels[i].r + pixels[i].g + pixels[i].b) / 3f;
                textureAlphas[i] = pixels[i].a;
            }
        }

        protected override void Awake()
        {
            Init();
            base.Awake();
        }

        public void SetGradient(Gradient _gradient)
        {
            // Init runs here as well, so this works before Awake and after Clear.
            Init();

            gradient = _gradient;

            for (int i = 0; i < pixelsRemake.Length; i++)
            {
                pixelsRemake[i] = gradient.Evaluate(textureBrightness[i]);
                // Alpha comes from the source pixel, not the gradient, so the icon keeps its
                // shape.
                pixelsRemake[i].a = textureAlphas[i];
            }

            textureRemake.SetPixels(pixelsRemake);
            textureRemake.Apply();
            // Each call creates a new sprite with a centre pivot and 100 pixels per unit.
            sprite = Sprite.Create(textureRemake, new Rect(0, 0, textureRemake.width, textureRemake.height), new Vector2(0.5f, 0.5f), 100.0f);
        }

        public void Clear()
        {
            sprite = null;
            material = null;

            textureBrightness = null;
            textureAlphas = null;
            pixelsRemake = null;
            textureRemake = null;
            gradient = null;

            initDone = false;
        }
    }
}

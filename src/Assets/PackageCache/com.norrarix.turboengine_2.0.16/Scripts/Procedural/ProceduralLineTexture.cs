/*
 * Builds a square tiling line texture with hand-filled mipmaps and applies it to this renderer's
 * shared material when the component wakes. The pattern is a cross through the centre, a border,
 * or lines along two edges. Textures are cached in a static list keyed on all five generation
 * settings, so components with equal settings share one texture and only the first one creates it.
 * CreateTexture draws level 0 and lets Unity generate the mip chain from it. It then rewrites each
 * smaller level so the lines keep an even gray, brightened by an amount that shrinks to nothing at
 * the last level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen
{
    [RequireComponent(typeof(Renderer))]
    public class ProceduralLineTexture : MonoBehaviour
    {
        /// <summary>
        /// Width and height of mip level 0 in pixels. Each further level halves it, down to 1.
        /// </summary>
        public int pixelsLODMax = 512;
        /// <summary>
        /// Line thickness in pixels at levels 0 and 1. It is halved, rounded up, for each level
        /// after that.
        /// </summary>
        public int lineWidth = 1;
        public int anisoLevel = 2;
        public float mipMapBias = 0.3f;

        public TextureType type;

        /// <summary>
        /// Shader property that receives the texture.
        /// </summary>
        public string materialTextureNameID = "_MainTex";

        private void Awake()
        {
            UpdateTexture();
        }

        /// <summary>
        /// Shared by every instance and never cleared. CreateTexture adds to it, so a repeated set
        /// of settings reuses the existing texture.
        /// </summary>
        private static List<SavedTexture> savedTextures = new List<SavedTexture>();
        public class SavedTexture
        {
            public TextureType type;
            public int pixelsLODMax;
            public int lineWidth;
            public int anisoLevel;
            public float mipMapBias;
            public Texture2D texture;

            public SavedTexture( TextureType _type, int _pixelsLODMax, int _lineWidth, int _anisoLevel, float _mipMapBias, Texture2D _texture )
            {
                type = _type;
                pixelsLODMax = _pixelsLODMax;
                lineWidth = _lineWidth;
                anisoLevel = _anisoLevel;
                mipMapBias = _mipMapBias;
                texture = _texture;
            }
        }

        public void UpdateTexture()
        {
            Texture2D tex = null;
            foreach (var savedTexture in savedTextures)
            {
                // All five settings must match, including an exact float comparison on mipMapBias.
                if (savedTexture.type == type && savedTexture.pixelsLODMax == pixelsLODMax && savedTexture.lineWidth == lineWidth && savedTexture.anisoLevel == anisoLevel && savedTexture.mipMapBias == mipMapBias)
                {
                    tex = savedTexture.texture;
                    break;
                }
            }

            if( tex == null )
            {
                tex = CreateTexture(type, pixelsLODMax, lineWidth, anisoLevel, mipMapBias);
            }

            // Sets the texture on the shared material, so every renderer using that material gets
            // it.
            GetComponent<Renderer>().sharedMaterial.SetTexture(materialTextureNameID, tex);
        }

        public static Texture2D CreateTexture( TextureType type, int pixelsLODMax, int lineWidth, int anisoLevel, float mipMapBias )
        {
            // Mipmaps are on and linear is off, so the texture is treated as sRGB color data.
            Texture2D tex = new Texture2D(pixelsLODMax, pixelsLODMax, TextureFormat.RGB24, true, false );
            tex.wrapMode = TextureWrapMode.Repeat;
            tex.filterMode = FilterMode.Trilinear;
            tex.anisoLevel = anisoLevel;
            tex.mipMapBias = mipMapBias;
            Color32 blackColor = new Color32(0, 0, 0, 255);
            Color32 whiteColor = new Color32(255, 255, 255, 255);
            int lineWidthTemp = lineWidth;
            int count = 0;
            // One pass per mip level, with count as the level index. For 512 the sizes are 512,
            // 256, ..., 1, which is ten levels.
            for (int currentPixelsLOD = pixelsLODMax; currentPixelsLOD >= 1; currentPixelsLOD = currentPixelsLOD /2 )
            {
                Color32[] currentPixels = new Color32[currentPixelsLOD * currentPixelsLOD];

                // currentIdxs is the pixel just left of centre, and currentIdxfs is the first
                // column or row of a centred line band. For size 512 and width 3 these are 255 and
                // 254, so the lines cover 254 to 256.
                int currentIdxs = (currentPixelsLOD / 2) - 1;
                int currentIdxfs = currentIdxs - (lineWidthTemp / 2);

                // Fix pixel at 0LOD
                if (currentIdxs < 0)
                {
                    // At size 1, size/2 - 1 is -1, and clamping keeps the sample indices below in
                    // range. currentIdxfs keeps the unclamped value.
                    currentIdxs = 0;
                }

                for (int i = 0; i < currentPixels.Length; i++)
                {
                    int x = i % currentPixelsLOD;
                    int y = i / currentPixelsLOD;
                    // Pixel index i maps to row y and column x. Cross lights both centre bands,
                    // Rect lights a border lineWidth wide, and TLCorner lights only the first
                    // lineWidth columns and rows.
                    if (type == TextureType.Cross )
                        currentPixels[i] = (x >= currentIdxfs && x < currentIdxfs + lineWidthTemp) || (y >= currentIdxfs && y < currentIdxfs + lineWidthTemp) ? whiteColor : blackColor;
                    else if (type == TextureType.Rect )
                        currentPixels[i] = (x < lineWidthTemp) || (y < lineWidthTemp) || (x >= currentPixelsLOD - lineWidthTemp) || (y >= currentPixelsLOD - lineWidthTemp) ? whiteColor : blackColor;
                    else if( type == TextureType.TLCorner )
                        currentPixels[i] = (x < lineWidthTemp) || (y < lineWidthTemp) ? whiteColor : blackColor;
                }

                if( count == 0 )
                {
                    tex.SetPixels32(currentPixels);
                    // Writes level 0 and generates every mip level from it, so the later passes
                    // can read filtered data for each level.
                    tex.Apply(true, false);

                    count++;
                }
                else
                {
                    // Reads the generated level, where the thin lines have been averaged toward
                    // gray.
                    Color32[] previousPixels = tex.GetPixels32(count);
                    byte lineColor = 0;
                    // Takes the red value of one pixel that lies on a line band as the gray for
                    // the whole line at this size. For Cross that pixel is in column currentIdxs
                    // of the vertical band; for the others it is in row 0.
                    if (type == TextureType.Cross)
                    {
                        lineColor = previousPixels[currentPixelsLOD * (currentIdxs / 2) + currentIdxs].r;
                    }
                    else if (type == TextureType.Rect || type == TextureType.TLCorner)
                    {
                        lineColor = previousPixels[currentIdxs].r;
                    }


                    for (int i = 0; i < previousPixels.Length; i++)
                    {
                        int x = i % currentPixelsLOD;
                        int y = i / currentPixelsLOD;
                        bool drawPreviousPixel = false;
                        if (type == TextureType.Cross)
                            drawPreviousPixel = (x >= currentIdxfs && x < currentIdxfs + lineWidthTemp) || (y >= currentIdxfs && y < currentIdxfs + lineWidthTemp);
                        else if (type == TextureType.Rect)
                            drawPreviousPixel = (x < lineWidthTemp) || (y < lineWidthTemp) || (x >= currentPixelsLOD - lineWidthTemp) || (y >= currentPixelsLOD - lineWidthTemp);
                        else if (type == TextureType.TLCorner)
                            drawPreviousPixel = (x < lineWidthTemp) || (y < lineWidthTemp);

                        // Line pixels are flattened to the sampled gray, so the line has one even
                        // value at this level.
                        if( drawPreviousPixel )
                        {
                            previousPixels[i].r = lineColor;
                            previousPixels[i].g = lineColor;
                            previousPixels[i].b = lineColor;
                        }
                            
                    }

                    // Falls linearly from 255 at level 0 to 0 at the last level. With ten levels,
                    // level 1 gives 255 × 8/9 ≈ 226.7.
                    float percentageLighter = 255.0f * (1.0f - (((float)count /(float)(tex.mipmapCount - 1)))); // 1.0f .. 0.0f
                    // Scale that lifts the line gray by percentageLighter, capped at 255. With
                    // lineColor 64 at level 1, min(255, 290.7) / 64 ≈ 3.98, which brings the line
                    // back to full white. At the last level the ratio is 1.
                    float repaintPixelsRatio = Mathf.Min( 255, (lineColor + percentageLighter)) / lineColor;

                    for (int i = 0; i < currentPixels.Length; i++)
                    {
                        // First paint pixels to same level as previous
                        byte pixelValue = (byte)Mathf.Min(255f, (previousPixels[i].r) * (repaintPixelsRatio));

                        currentPixels[i].r = pixelValue;
                        currentPixels[i].g = pixelValue;
                        currentPixels[i].b = pixelValue;
                        currentPixels[i].a = 255;
                    }

                    // Writes this level only. Mips are not regenerated, so the hand-made levels
                    // stay as written.
                    tex.SetPixels32(currentPixels, count);

                    count++;
                    // Level 1 still used the full width. From here the width halves, rounding up,
                    // so 3 gives 3, 3, 2, 1, 1.
                    lineWidthTemp = Mathf.CeilToInt(lineWidthTemp / 2.0f);
                }
            }

            // Compresses at high quality, then uploads with the mipmaps kept as written and the
            // CPU copy released, so the texture is no longer readable.
            tex.Compress(true);
            tex.Apply(false, true);

            // Cached under the original lineWidth, not the halved working value.
            savedTextures.Add( new SavedTexture( type, pixelsLODMax, lineWidth, anisoLevel, mipMapBias, tex ));

            return tex;
        }

        public enum TextureType
        {
            Cross = 0,
            Rect = 1,
            TLCorner = 2,
        }
    }
}

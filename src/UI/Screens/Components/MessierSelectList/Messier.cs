using System.Collections.Generic;
using com.kleberswf.lib.core;
using TurboEngine;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.ImageLoaders
{
    // The pictures of the Messier objects: two gallery textures (messier_1-64 and messier_65-110) of 8 x 8 pictures
    // each, row by row from the top left, loaded through the textures loader; Load puts the object's picture in an
    // image as a sprite as soon as its gallery is there.
    [Prefab("MessierImageLoader", true)]
    public class Messier : Singleton<Messier>
    {
        // an invented grid: nothing says how the gallery textures are laid out
        public const int Columns = 8;
        public const int Rows = 8;
        public const int PicturesPerTexture = Columns * Rows;

        static readonly SolarTextures.Prefab[] Galleries = { SolarTextures.Prefab.Messier_1_64, SolarTextures.Prefab.Messier_65_110 };

        CacheItem<Texture2D>[] galleries = new CacheItem<Texture2D>[Galleries.Length];
        Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();
        Dictionary<Image, int> pending = new Dictionary<Image, int>();

        public void Load(int messierID, Image image)
        {
            if (image == null)
                return;
            // A later call for the same image drops its earlier request, so only the last
            // requested picture lands in it; an ID out of range also cancels it.
            pending.Remove(image);
            // IDs 1 to 64 give gallery 0 and 65 to 128 give gallery 1. ID 0 also gives 0 because
            // integer division truncates, so the check below is needed.
            int gallery = (messierID - 1) / PicturesPerTexture;
            if (messierID < 1 || gallery >= Galleries.Length)
                return;
            // Each gallery is requested once, by the first ID that needs it.
            if (galleries[gallery] == null)
                galleries[gallery] = TexturesLoader.Instance.LoadItem(SolarTextures.GetURL(Galleries[gallery]), this);
            pending[image] = messierID;
            // If the gallery is already ready, the picture is applied now; otherwise LateUpdate
            // retries each frame.
            ApplyPending();
        }

        void LateUpdate()
        {
            ApplyPending();
        }

        void ApplyPending()
        {
            if (pending.Count == 0)
                return;
            // The loop iterates over a copy of the keys, since entries are removed during it.
            foreach (Image image in new List<Image>(pending.Keys))
            {
                int messierID = pending[image];
                CacheItem<Texture2D> gallery = galleries[(messierID - 1) / PicturesPerTexture];
                // The entry stays pending until the loader marks its gallery ready.
                if (!gallery.ready)
                    continue;
                // The entry is removed even if the image is gone or the load gave no texture, so
                // such entries are not retried every frame.
                pending.Remove(image);
                if (image == null || gallery.item == null)
                    continue;
                image.sprite = GetSprite(messierID, gallery.item);
            }
        }

        Sprite GetSprite(int messierID, Texture2D texture)
        {
            Sprite sprite;
            // A cached sprite that was destroyed compares equal to null and is made again.
            if (sprites.TryGetValue(messierID, out sprite) && sprite != null)
                return sprite;
            int cell = (messierID - 1) % PicturesPerTexture;
            float width = texture.width / (float)Columns;
            float height = texture.height / (float)Rows;
            // Unity's rect origin is the bottom left, so rows are counted down from the top. On a
            // 1024 x 1024 texture, cell 9 (ID 10) is column 1, row 1: rect (128, 768, 128, 128).
            Rect rect = new Rect((cell % Columns) * width, texture.height - (cell / Columns + 1) * height, width, height);
            sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
            sprite.name = "messier_" + messierID;
            sprites[messierID] = sprite;
            return sprite;
        }
    }
}

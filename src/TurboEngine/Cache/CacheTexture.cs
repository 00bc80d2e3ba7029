using UnityEngine;

namespace TurboEngine
{
    // The cache of textures that TexturesLoader loads through its TexturesSource.
    public class CacheTexture : Cache<Texture2D>
    {
    }
}

using UnityEngine;

namespace TurboEngine
{
    // A set of asset bundle urls loaded together through the AssetBundlesLoader's cache (TexturesQueue's twin).
    public class AssetBundlesQueue : CacheQueue<AssetBundle>
    {
        public AssetBundlesQueue(params string[] urls) : base(AssetBundlesLoader.Instance.cache, urls)
        {

        }
    }
}

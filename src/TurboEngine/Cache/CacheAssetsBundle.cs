using UnityEngine;

namespace TurboEngine
{
    // The cache of asset bundles that AssetBundlesLoader loads through its AssetBundlesSource.
    public class CacheAssetsBundle : Cache<AssetBundle>
    {
    }
}

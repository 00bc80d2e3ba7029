/*
 * Implements the cache's load and unload for asset bundles. LoadItem marks the item loading, adds
 * this source as a caller and starts a coroutine. Once Unity's caching is ready, the coroutine
 * downloads http urls or reads other urls from disk. It then fills the item or its error fields
 * and finally hands this source's caller back to the cache.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace TurboEngine
{
    // Loads the asset bundles of a CacheAssetsBundle: a local path from the file, an http url by download.
    public class AssetBundlesSource : MonoBehaviour, ICacheSource<AssetBundle>
    {
        public void LoadItem(CacheItem<AssetBundle> item)
        {
            item.loading = true;

            // This is paired with the cache.UnloadItem(item, this) call at the end of the
            // coroutine.
            item.AddCaller(this);

            StartCoroutine(LoadItemCoroutine(item));
        }

        public void UnloadItem(CacheItem<AssetBundle> item)
        {
            if (item.item != null)
            {
                // Unload(true) also unloads the objects already loaded from the bundle.
                item.item.Unload(true);
                item.item = null;
            }
        }

        IEnumerator LoadItemCoroutine(CacheItem<AssetBundle> item)
        {
            while (!Caching.ready)
                yield return null;

            if (item.url.StartsWith("http"))
            {
                using (UnityWebRequest uwr = UnityWebRequestAssetBundle.GetAssetBundle(item.url))
                {
                    // The running request is kept on the item only while it is in flight.
                    item.unityWebRequest = uwr;

                    yield return uwr.SendWebRequest();

                    item.unityWebRequest = null;

                    if (uwr.result == UnityWebRequest.Result.Success)
                    {
                        item.item = DownloadHandlerAssetBundle.GetContent(uwr);
                        item.ready = true;
                    }
                    else
                    {
                        SetError(item, uwr.error, uwr.isNetworkError, uwr.isHttpError);
                    }
                }
            }
            else
            {
                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(item.url);

                yield return request;

                // A null bundle from the file counts as an error with neither network nor http
                // flags set.
                item.item = request.assetBundle;
                if (item.item != null)
                    item.ready = true;
                else
                    SetError(item, "could not load asset bundle from file [" + item.url + "]", false, false);
            }

            item.loading = false;
            item.cache.UnloadItem(item, this);
        }

        private static void SetError(CacheItem<AssetBundle> item, string error, bool isNetworkError, bool isHttpError)
        {
            item.ready = false;
            // After an error the item stays not ready with the message kept, and the cache's
            // onLoadError, if set, is told.
            item.isError = true;
            item.isNetworkError = isNetworkError;
            item.isHttpError = isHttpError;
            item.error = error;

            if (item.cache.onLoadError != null)
                item.cache.onLoadError(item);
        }

        // An instance of the first GameObject in the loaded bundle, or null.
        public static GameObject CreateFirstGameObject(CacheItem<AssetBundle> cacheItem)
        {
            if (cacheItem.item == null)
                return null;

            // The order of LoadAllAssets decides which GameObject counts as first; only that one
            // is instantiated.
            foreach (Object asset in cacheItem.item.LoadAllAssets())
            {
                if (asset is GameObject)
                    return (GameObject)Instantiate(asset);
            }
            return null;
        }
    }
}

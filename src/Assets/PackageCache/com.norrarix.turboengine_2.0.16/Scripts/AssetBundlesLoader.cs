/*
 * Exposes an asset bundle cache component and its source component, both required on the same
 * object, through a singleton component. Every load, unload, lookup, abort and status call is
 * passed straight to the cache component, so the loader keeps no load state of its own. The only
 * data it holds is a serializable table of file names and sizes that callers can query for
 * size-based progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using com.kleberswf.lib.core;

namespace TurboEngine
{
    [RequireComponent(typeof(CacheAssetsBundle))]
    [RequireComponent(typeof(AssetBundlesSource))]
    [Prefab("AssetBundlesLoader", true)]
    public class AssetBundlesLoader : Singleton<AssetBundlesLoader>
    {
        /// <summary>
        /// Filled lazily by the properties below. RequireComponent means the lookups find a
        /// component on this object.
        /// </summary>
        private AssetBundlesSource _source;
        private CacheAssetsBundle _cache;

        /// <summary>
        /// Per-file size table, serialized with the component. Sizes are stored as given and are
        /// not checked.
        /// </summary>
        public FileSizes fileSizes = new FileSizes();

        public AssetBundlesSource source
        {
            get
            {
                // Unity's null test also matches a destroyed component, so a destroyed reference
                // triggers a fresh GetComponent.
                if (_source == null)
                {
                    _source = GetComponent<AssetBundlesSource>();
                }

                return _source;
            }
        }

        public CacheAssetsBundle cache
        {
            get
            {
                if (_cache == null)
                {
                    _cache = GetComponent<CacheAssetsBundle>();
                }
                return _cache;
            }
        }

        /// <summary>
        /// The delegate is stored on the cache itself, so setting it here is the same as setting it
        /// on the cache.
        /// </summary>
        public Cache<AssetBundle>.OnLoadPromptDelegate onLoadPrompt
        {
            get { return cache.onLoadPrompt; }
            set { cache.onLoadPrompt = value; }
        }

        public System.Action<CacheItem<AssetBundle>> onLoadError
        {
            get { return cache.onLoadError; }
            set { cache.onLoadError = value; }
        }

        public CacheItem<AssetBundle> LoadItem(string url, object caller)
        {
            return cache.LoadItem(url, caller);
        }

        public void ReloadPending()
        {
            cache.ReloadPending();
        }

        public void UnloadItem(string url, object caller)
        {
            cache.UnloadItem(url, caller);
        }

        public void UnloadItem(CacheItem<AssetBundle> item, object caller)
        {
            cache.UnloadItem(item, caller);
        }

        public CacheItem<AssetBundle> GetItem(string url, object caller)
        {
            return cache.GetItem(url, caller);
        }

        public CacheItem<AssetBundle> GetItem(string url)
        {
            return cache.GetItem(url);
        }

        public void ClearCache()
        {
            cache.ClearCache();
        }

        /// <summary>
        /// Acts on the item itself rather than going through the cache.
        /// </summary>
        public void AbortLoad(CacheItem<AssetBundle> item)
        {
            item.AbortLoad();
        }

        public bool ready { get { return cache.ready; } }
        public bool loading { get { return cache.loading; } }
        public bool isError { get { return cache.isError; } }
        public bool isNetworkError { get { return cache.isNetworkError; } }
        public bool isHttpError { get { return cache.isHttpError; } }
        public string error { get { return cache.error; } }

        public float GetProgress()
        {
            return cache.GetProgress();
        }


        /// <summary>
        /// Parallel lists where sizes[i] is the size of files[i], so the two lists must stay the
        /// same length.
        /// </summary>
        [System.Serializable]
        public class FileSizes
        {
            public List<string> files = new List<string>();
            public List<float> sizes = new List<float>();

            public float GetFileSize(string fileName)
            {
                // Only the part after the last '/' is matched, so 'a/b/c.png' is looked up as
                // 'c.png'. Names added with a path never match.
                int idx = fileName.LastIndexOf("/");
                if (idx != -1)
                    fileName = fileName.Substring(idx + 1);

                int fileIdx = files.IndexOf(fileName);
                if (fileIdx != -1)
                {
                    return sizes[fileIdx];
                }

                // Zero marks a name that is not in the table.
                return 0;
            }

            public void AddFile(string fileName, float fileSize)
            {
                // A duplicate name is logged and ignored, which keeps the first size. The name is
                // stored as given, without stripping a path.
                if (files.Contains(fileName))
                {
                    Debug.LogError("FileSizes already contains reference to file[" + fileName + "]");
                    return;
                }
                files.Add(fileName);
                sizes.Add(fileSize);
            }
        }
    }
}

/*
 * Singleton front for the texture cache. It requires a cache and a source component on the same
 * object and forwards every load, unload, lookup, abort and status call to the cache, holding no
 * load state itself. Its serializable FileSizes table gives the size for each file name, which
 * TexturesQueue uses for size-weighted progress and known totals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using com.kleberswf.lib.core;

namespace TurboEngine
{
    [RequireComponent(typeof(CacheTexture))]
    [RequireComponent(typeof(TexturesSource))]
    [Prefab("TexturesLoader", true)]
    public class TexturesLoader : Singleton<TexturesLoader>
    {
        /// <summary>
        /// Set on first access by the properties below. RequireComponent ensures both components
        /// exist on this object.
        /// </summary>
        private TexturesSource _source;
        private CacheTexture _cache;

        /// <summary>
        /// Filled through serialization only, since this FileSizes has no add method.
        /// </summary>
        public FileSizes fileSizes = new FileSizes();

        public TexturesSource source
        {
            get
            {
                if (_source == null)
                {
                    _source = GetComponent<TexturesSource>();
                }

                return _source;
            }
        }

        public CacheTexture cache
        {
            get
            {
                // Unity's null test also matches a destroyed component, which triggers a fresh
                // lookup.
                if (_cache == null)
                {
                    _cache = GetComponent<CacheTexture>();
                }
                return _cache;
            }
        }

        /// <summary>
        /// The delegate is stored on the cache, so reading or setting it here is the same as doing
        /// so on the cache.
        /// </summary>
        public Cache<Texture2D>.OnLoadPromptDelegate onLoadPrompt
        {
            get { return cache.onLoadPrompt; }
            set { cache.onLoadPrompt = value; }
        }

        public System.Action<CacheItem<Texture2D>> onLoadError
        {
            get { return cache.onLoadError; }
            set { cache.onLoadError = value; }
        }

        public CacheItem<Texture2D> LoadItem(string url, object caller)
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

        public void UnloadItem(CacheItem<Texture2D> item, object caller)
        {
            cache.UnloadItem(item, caller);
        }

        public CacheItem<Texture2D> GetItem(string url, object caller)
        {
            return cache.GetItem(url, caller);
        }

        public CacheItem<Texture2D> GetItem(string url)
        {
            return cache.GetItem(url);
        }

        public void ClearCache()
        {
            cache.ClearCache();
        }

        /// <summary>
        /// Acts on the item directly rather than going through the cache.
        /// </summary>
        public void AbortLoad(CacheItem<Texture2D> item)
        {
            item.AbortLoad();
        }

        /// <summary>
        /// Read from the cache on every access; nothing is stored here.
        /// </summary>
        public bool ready { get  { return cache.ready; } }
        public bool loading { get  { return cache.loading; } }
        public bool isError { get  { return cache.isError; } }
        public bool isNetworkError { get  { return cache.isNetworkError; } }
        public bool isHttpError { get  { return cache.isHttpError; } }
        public string error { get { return cache.error; } }

        public float GetProgress()
        {
            return cache.GetProgress();
        }


        /// <summary>
        /// Parallel lists where sizes[i] belongs to files[i].
        /// </summary>
        [System.Serializable]
        public class FileSizes
        {
            public List<string> files = new List<string>();
            public List<float> sizes = new List<float>();

            public float GetFileSize(string fileName)
            {
                // Lookup uses only the text after the last '/', so 'a/b/c.png' becomes 'c.png'.
                // Stored names must therefore be bare file names.
                int idx = fileName.LastIndexOf("/");
                if (idx != -1)
                    fileName = fileName.Substring(idx + 1);

                int fileIdx = files.IndexOf(fileName);
                if (fileIdx != -1)
                {
                    return sizes[fileIdx];
                }

                // Zero marks an unknown file. TexturesQueue treats any size at or below zero as
                // unknown.
                return 0;
            }
        }
    }
}

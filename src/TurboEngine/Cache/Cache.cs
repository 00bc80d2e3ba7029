/*
 * The cache keeps one CacheItem per url, hands loading and unloading to the ICacheSource<T>
 * component on the same GameObject, and records which callers hold each item. LoadItem makes or
 * reuses the item, adds the caller, and starts a load unless the item is ready, loading or failed.
 * UnloadItem drops a caller and removes the item once none are left and it is not loading. The
 * cache-wide properties are counts over all items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TurboEngine
{
    // Items loaded by url through the ICacheSource<T> on the same object, kept while any caller holds them.
    public class Cache<T> : MonoBehaviour
    {
        // Asked before a download starts; false holds it back until ReloadPending().
        public delegate bool OnLoadPromptDelegate();

        public OnLoadPromptDelegate onLoadPrompt;
        public System.Action<CacheItem<T>> onLoadError;

        private readonly Dictionary<string, CacheItem<T>> items = new Dictionary<string, CacheItem<T>>();
        private ICacheSource<T> _source;

        private ICacheSource<T> source
        {
            get
            {
                // The source is looked up lazily and kept once found. While none is found,
                // GetComponent runs again on every access.
                if (_source == null)
                {
                    _source = GetComponent<ICacheSource<T>>();
                }
                return _source;
            }
        }

        public CacheItem<T> LoadItem(string url, object caller)
        {
            CacheItem<T> item = GetItem(url);
            if (item == null)
            {
                item = new CacheItem<T>(this, url);
                // Add cannot hit a duplicate key here, because GetItem just returned null for this
                // url.
                items.Add(url, item);
            }
            item.AddCaller(caller);

            // A failed item is not retried by a second LoadItem call; only ReloadPending loads it
            // again.
            if (!item.ready && !item.loading && !item.isError)
            {
                // Only urls starting with "http" (which includes "https") go through the prompt.
                // Other urls load at once.
                bool download = url.StartsWith("http");
                if (!download || onLoadPrompt == null || onLoadPrompt())
                {
                    Load(item);
                }
            }
            return item;
        }

        private void Load(CacheItem<T> item)
        {
            // The old error flags are cleared before the source runs, so a retried item does not
            // keep reporting the earlier failure.
            item.isError = item.isNetworkError = item.isHttpError = false;
            item.error = null;
            source.LoadItem(item);
        }

        // Loads again what a prompt held back or what failed.
        public void ReloadPending()
        {
            // The loop walks a copy of the values, so the dictionary may change during Load
            // without breaking the loop.
            foreach (CacheItem<T> item in new List<CacheItem<T>>(items.Values))
            {
                if (!item.ready && !item.loading)
                {
                    Load(item);
                }
            }
        }

        public void UnloadItem(string url, object caller)
        {
            CacheItem<T> item = GetItem(url);
            if (item != null)
            {
                UnloadItem(item, caller);
            }
        }

        // The item leaves the cache (and its source unloads it) when its last caller lets it go.
        public void UnloadItem(CacheItem<T> item, object caller)
        {
            // An item that is still loading stays cached even with no callers. The last check
            // skips an item that is no longer the one stored under its url, for example after
            // ClearCache.
            item.callers.Remove(caller);
            if (item.callers.Count > 0 || item.loading || GetItem(item.url) != item)
                return;

            items.Remove(item.url);
            source.UnloadItem(item);
        }

        public CacheItem<T> GetItem(string url, object caller)
        {
            CacheItem<T> item = GetItem(url);
            return item != null && item.callers.Contains(caller) ? item : null;
        }

        public CacheItem<T> GetItem(string url)
        {
            CacheItem<T> item;
            items.TryGetValue(url, out item);
            return item;
        }

        public void ClearCache()
        {
            // Every item is aborted and unloaded whatever callers still hold it.
            foreach (CacheItem<T> item in items.Values)
            {
                item.AbortLoad();
                source.UnloadItem(item);
            }
            items.Clear();
        }

        /// <summary>
        /// An empty cache counts as ready, since 0 equals 0.
        /// </summary>
        public bool ready { get { return Count(i => i.ready) == items.Count; } }
        public bool loading { get { return Count(i => i.loading) > 0; } }
        public bool isError { get { return Count(i => i.isError) > 0; } }
        public bool isNetworkError { get { return Count(i => i.isNetworkError) > 0; } }
        public bool isHttpError { get { return Count(i => i.isHttpError) > 0; } }

        public string error
        {
            get
            {
                foreach (CacheItem<T> item in items.Values)
                {
                    if (item.isError)
                        return item.error;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the mean of the items' progress. For example, one ready item (1) and one
        /// half-downloaded item (0.5) give 0.75. An empty cache gives 1.
        /// </summary>
        public float GetProgress()
        {
            if (items.Count == 0)
                return 1;

            float progress = 0;
            foreach (CacheItem<T> item in items.Values)
            {
                progress += item.GetProgress();
            }
            return progress / items.Count;
        }

        private int Count(System.Predicate<CacheItem<T>> match)
        {
            int count = 0;
            foreach (CacheItem<T> item in items.Values)
            {
                if (match(item))
                    count++;
            }
            return count;
        }
    }
}

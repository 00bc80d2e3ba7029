using System.Collections.Generic;

namespace TurboEngine
{
    // A set of urls loaded together through one Cache<T>, with their joint progress.
    public class CacheQueue<T>
    {
        protected readonly Cache<T> cache;
        public readonly string[] urls;
        public readonly List<CacheItem<T>> cacheItems = new List<CacheItem<T>>();

        public CacheQueue(Cache<T> cache, params string[] urls)
        {
            this.cache = cache;
            this.urls = urls;
        }

        public void Load(object caller)
        {
            foreach (string url in urls)
            {
                CacheItem<T> item = cache.LoadItem(url, caller);
                if (!cacheItems.Contains(item))
                    cacheItems.Add(item);
            }
        }

        // every loaded item is finished, loaded or failed
        public bool ready
        {
            get
            {
                foreach (CacheItem<T> item in cacheItems)
                {
                    if (!item.ready && !item.isError)
                        return false;
                }
                return true;
            }
        }

        // false when the sizes are not known
        public virtual bool GetProgressBasedOnSize(out float sizeLoaded, out float sizeFull)
        {
            sizeLoaded = 0;
            sizeFull = 0;
            return false;
        }

        // percent (0 to 100) of the items loaded
        public float GetProgressBasedOnCount()
        {
            if (cacheItems.Count == 0)
                return 0;

            float progress = 0;
            foreach (CacheItem<T> item in cacheItems)
            {
                progress += item.GetProgress();
            }
            return 100 * progress / cacheItems.Count;
        }
    }
}

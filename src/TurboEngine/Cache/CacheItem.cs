using System.Collections.Generic;
using UnityEngine.Networking;

namespace TurboEngine
{
    // One url in a Cache<T>: its loaded object, its load state and the callers that hold it.
    public class CacheItem<T>
    {
        public readonly Cache<T> cache;
        public readonly string url;
        public T item;

        public bool ready;
        public bool loading;
        public bool isError;
        public bool isNetworkError;
        public bool isHttpError;
        public string error;

        // the download in progress, set by the source while it runs
        public UnityWebRequest unityWebRequest;

        internal readonly List<object> callers = new List<object>();

        public CacheItem(Cache<T> cache, string url)
        {
            this.cache = cache;
            this.url = url;
        }

        public void AddCaller(object caller)
        {
            if (!callers.Contains(caller))
                callers.Add(caller);
        }

        public void AbortLoad()
        {
            if (unityWebRequest != null)
                unityWebRequest.Abort();
        }

        public float GetProgress()
        {
            if (ready)
                return 1;
            return unityWebRequest != null ? unityWebRequest.downloadProgress : 0;
        }
    }
}

/*
 * A contract for loading and unloading the value held by a cache item.
 */
namespace TurboEngine
{
    public interface ICacheSource<T>
    {
        void LoadItem(CacheItem<T> item);

        void UnloadItem(CacheItem<T> item);
    }
}

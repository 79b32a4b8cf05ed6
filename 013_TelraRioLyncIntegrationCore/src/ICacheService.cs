/*
 * Declares a cache keyed by name: objects are saved, retrieved as a chosen type and cleared, and
 * cache operators can be registered.
 */
namespace TelraRio.LyncIntegration.Core
{
    public interface ICacheService
    {
        void SaveCache(string name, object cacheObject);

        T RetrieveCache<T>(string name);

        void ClearCache(string name);

        void RegisterCacheOperator(CacheObjectProperty cacheObjectProperty);
    }
}

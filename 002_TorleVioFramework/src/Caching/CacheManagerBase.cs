using System.Collections.Generic;

namespace TorleVio.Framework.Caching
{
    /// <summary>
    /// Framework Base Cache Manager, acting as a myth/facade, for requesting, updating,
    /// getting, and refreshing the cache.   This class will serve
    /// as a place to house configuration for the cache.
    /// </summary>
    public class CacheManagerBase
    {
        public IList<CacheAdapterBase> CacheAdapters { get; private set; }

        public CacheManagerBase(IList<CacheAdapterBase> cacheAdapters)
        {
            // Keeps the caller's list itself, so later changes by the caller show here.
            CacheAdapters = cacheAdapters;
        }
    }
}

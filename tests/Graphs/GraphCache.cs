using System.Collections.Concurrent;
using TorleVio.Framework.Caching;

namespace TorleVio.Tests.Graphs
{
	/// <summary>Savepoint cache for the graph tests: GraphManager creates one per read and write, so the store is static.</summary>
	public class GraphCache : CacheAdapterBase
	{
		private static readonly ConcurrentDictionary<string, object> Store = new ConcurrentDictionary<string, object>();

		protected override object OnGetCachedObject(string cacheKey) { object o; Store.TryGetValue(cacheKey, out o); return o; }
		protected override void OnCacheObject(string cacheKey, object toCache) { Store[cacheKey] = toCache; }
		protected override void OnRemoveCachedItem(string cacheKey) { object o; Store.TryRemove(cacheKey, out o); }
		protected override void OnClearCache() { Store.Clear(); }
		protected override bool OnCheckCacheContainsItem(string cacheKey) { return Store.ContainsKey(cacheKey); }
	}
}

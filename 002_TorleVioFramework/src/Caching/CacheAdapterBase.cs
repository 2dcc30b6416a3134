/*
 * Exposes a caching API whose storage is left to subclasses through five hooks; the public methods
 * forward to them, and only storing filters keys. A blacklisted key is never stored; any other key
 * is stored when defaultCacheAll is true or the key is whitelisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorleVio.Framework.Caching {
    public abstract class CacheAdapterBase {
        public CacheAdapterBase() {
            Whitelist = new List<string>();
            Blacklist = new List<string>();
            defaultCacheAll = true;
        }

        /// <summary>
        /// Items are added one by one to the lists made by the parameterless constructor, so later
        /// edits to the passed lists have no effect; defaultCacheAll stays true, so the whitelist
        /// has no effect until it is set false.
        /// </summary>
        public CacheAdapterBase(IList<String> whiteList, IList<String> blackList)
            : this() {
            Array.ForEach(whiteList.ToArray(), t => Whitelist.Add(t));
            Array.ForEach(blackList.ToArray(), t => Blacklist.Add(t));
        }

        #region Abstract Methods
        protected abstract object OnGetCachedObject(string cacheKey);
        protected abstract void OnCacheObject(string cacheKey, Object toCache);
        protected abstract void OnRemoveCachedItem(string cacheKey);
        protected abstract void OnClearCache();
        protected abstract bool OnCheckCacheContainsItem(string cacheKey);
        #endregion

        #region Accessors
        public List<String> Blacklist { get; private set; }
        public List<String> Whitelist { get; private set; }
        public bool defaultCacheAll { get; internal set; }
        #endregion

        #region Cache methods
        public bool CacheContainsItem(string cacheKey) {
            return OnCheckCacheContainsItem(cacheKey);
        }

        /// <summary>
        /// The blacklist wins: a key on both lists is skipped.
        /// </summary>
        public void CacheObject(string cacheKey, object toCache) {
            if (Blacklist.Contains(cacheKey)) return;
            if (defaultCacheAll || Whitelist.Contains(cacheKey))
                OnCacheObject(cacheKey, toCache);
        }

        public T GetCachedItem<T>(string cacheKey) {
            return (T)this.OnGetCachedObject(cacheKey);
        }
        public object GetCachedItem(string cacheKey) {
            return this.OnGetCachedObject(cacheKey);
        }

        public void RemoveCachedItem(string cacheKey) {
            OnRemoveCachedItem(cacheKey);
        }

        #endregion
    }
}

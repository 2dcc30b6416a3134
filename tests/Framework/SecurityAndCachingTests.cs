/*
 * Tests session signing in SecurityManagerBase and key filtering in CacheAdapterBase through small
 * subclasses. TestSecurityManager registers itself as the base's shared instance, logs in with
 * fixed values and supplies a GUID key made once per process. The test recomputes an HMAC-SHA256
 * over the concatenated session fields and compares it with the SessionInfo hash.
 * DictionaryCacheAdapter backs the cache hooks with a dictionary, so the base's store, read,
 * remove and deny-list behaviour can be checked.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.Caching;
using TorleVio.Framework.Security;

namespace TorleVio.Tests.Framework
{
    public class TestSecurityManager : SecurityManagerBase
    {
        /// <summary>
        /// A new key each run, so hashes differ between runs; the test recomputes with the same
        /// key.
        /// </summary>
        public static readonly Guid Key = Guid.NewGuid();
        public static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 8, 9);

        /// <summary>
        /// Writes the base's protected static, so GetInstance returns this object for every later
        /// caller in the process.
        /// </summary>
        public void Register() { _securityManagerBase = this; }

        public override SessionInfo LogIn(string username, string password)
        {
            // Everything but the username is fixed, so two logins differ in hash only through the
            // username.
            return CreateSessionInfo("s1", username, Guid.Empty, Start, 15, "127.0.0.1", new List<string> { "admin", "user" });
        }

        protected override Guid GetBusinessLayerKey() { return Key; }
    }

    public class DictionaryCacheAdapter : CacheAdapterBase
    {
        private readonly Dictionary<string, object> store = new Dictionary<string, object>();
        public DictionaryCacheAdapter(IList<string> whiteList, IList<string> blackList) : base(whiteList, blackList) { }
        protected override object OnGetCachedObject(string cacheKey) { object o; store.TryGetValue(cacheKey, out o); return o; }
        protected override void OnCacheObject(string cacheKey, object toCache) { store[cacheKey] = toCache; }
        protected override void OnRemoveCachedItem(string cacheKey) { store.Remove(cacheKey); }
        protected override void OnClearCache() { store.Clear(); }
        protected override bool OnCheckCacheContainsItem(string cacheKey) { return store.ContainsKey(cacheKey); }
    }

    [TestClass]
    public class SecurityAndCachingTests
    {
        // F6
        [TestMethod]
        public void CreateSessionInfo_SignsTheSessionFieldsWithHmacSha256()
        {
            var manager = new TestSecurityManager();
            manager.Register();
            Assert.AreSame(manager, SecurityManagerBase.GetInstance());

            SessionInfo info = SecurityManagerBase.GetInstance().LogIn("ann", "pw");
            Assert.AreEqual("ann", info.Username);
            Assert.AreEqual("s1", info.Session);
            CollectionAssert.AreEqual(new[] { "admin", "user" }, (System.Collections.ICollection)info.Roles);

            // The signed text is the fields concatenated with no separator, in this order, using
            // their default string forms, with the roles last in list order.
            string signed = "s1" + "ann" + Guid.Empty + TestSecurityManager.Start + 15 + "127.0.0.1" + "admin" + "user";
            using (var hmac = new HMACSHA256(TestSecurityManager.Key.ToByteArray()))
                Assert.AreEqual(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))), info.Hash);
            Assert.AreNotEqual(info.Hash, manager.LogIn("bob", "pw").Hash);
        }

        // F7
        [TestMethod]
        public void CacheAdapter_StoresGetsRemovesAndHonoursTheDenyList()
        {
            var cache = new DictionaryCacheAdapter(new List<string> { "allowed" }, new List<string> { "denied" });
            // The manager is built from the adapter list, and the test reads the adapter back
            // through it.
            var manager = new CacheManagerBase(new List<CacheAdapterBase> { cache });
            CacheAdapterBase adapter = manager.CacheAdapters[0];

            adapter.CacheObject("allowed", 1);
            // "other" is on neither list and is still cached, so the allow list does not turn away
            // other keys.
            adapter.CacheObject("other", "two");
            // A key on the deny list is not stored, so CacheContainsItem reports false.
            adapter.CacheObject("denied", 3);
            Assert.AreEqual(1, adapter.GetCachedItem<int>("allowed"));
            Assert.AreEqual("two", adapter.GetCachedItem("other"));
            Assert.IsFalse(adapter.CacheContainsItem("denied"));

            adapter.RemoveCachedItem("other");
            Assert.IsFalse(adapter.CacheContainsItem("other"));
            Assert.IsTrue(adapter.CacheContainsItem("allowed"));
        }
    }
}

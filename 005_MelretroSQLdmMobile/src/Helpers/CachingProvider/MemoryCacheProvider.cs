/*
 * Serves as an ASP.NET output cache provider backed by HttpRuntime.Cache, with entries expiring at
 * utcExpiry and no sliding expiration.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace Melretro.SQLdm.Mobile.Helpers.CachingProvider
{
    /// <summary>An output cache provider that keeps entries in the application's cache.</summary>
    public class MemoryCacheProvider : OutputCacheProvider
    {
        public override object Get(string key)
        {
            return HttpRuntime.Cache.Get(key);
        }

        public override object Add(string key, object entry, DateTime utcExpiry)
        {
            // Cache.Add returns the entry already stored under the key, or null if there was none.
            // The ?? therefore returns whichever entry the cache now holds.
            return HttpRuntime.Cache.Add(key, entry, null, utcExpiry, Cache.NoSlidingExpiration, CacheItemPriority.Normal, null) ?? entry;
        }

        public override void Set(string key, object entry, DateTime utcExpiry)
        {
            // Insert replaces any entry already stored under the key.
            HttpRuntime.Cache.Insert(key, entry, null, utcExpiry, Cache.NoSlidingExpiration);
        }

        public override void Remove(string key)
        {
            HttpRuntime.Cache.Remove(key);
        }
    }
}

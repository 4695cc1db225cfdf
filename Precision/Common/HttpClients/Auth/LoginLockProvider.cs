/*
 * Hands out one shared FlowLock per auth key so that login work for the same key can be
 * coordinated. GetOrCreate looks the lock up in the shared IAppCache, and Create builds it on a
 * miss. Create binds the entry to the Auth lifetime of that key, so the entry expires when that
 * lifetime ends.
 */
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Serilog;

namespace Precision.Common.HttpClients.Auth
{
    internal class LoginLockProvider
    {
        private readonly ILogger log;
        private readonly LifetimeProvider lifetimeProvider;
        private readonly IAppCache _Cache;
        const string KEY = "_LoginLock_";


        public LoginLockProvider(IAppCache appCache, LifetimeProvider authLifetimeProvider)
        {
            log = Log.ForContext<LoginLockProvider>();
            this._Cache = appCache;
            this.lifetimeProvider = authLifetimeProvider;
        }


        /// <summary>
        /// LazyCache runs the factory once for a missing key, so concurrent callers share one
        /// FlowLock; for authKey "abc" the cache key is "_LoginLock__abc".
        /// </summary>
        public FlowLock  GetOrCreate(string authKey)
        {
            return _Cache.GetOrAdd(GetCacheKey(authKey), (e) => Create(e, authKey));            
        }     

        private string GetCacheKey(string authKey)
        {
            return KEY + "_" + authKey;
        }

        FlowLock Create(ICacheEntry entry, string authKey)
        {
            var data = new FlowLock();
            // When the Auth lifetime token for this key is cancelled the entry expires, and the
            // next GetOrCreate builds a fresh FlowLock.
            var authLifetimeToken = new CancellationChangeToken(this.lifetimeProvider.Get(LifetimeName.Auth, authKey));                 
            entry.SetOptions(new MemoryCacheEntryOptions()
                            .AddExpirationToken(authLifetimeToken)
                            .RegisterPostEvictionCallback((key, value, reason, state) => log.Debug("{key} removed from cache", entry.Key)));
            entry.SetValue(data);
            log.Debug("{key} added to cache", entry.Key);
            return data;
        }
    }

   



   
}

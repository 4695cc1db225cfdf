/*
 * Keeps one CookieContainer per auth key in the shared app cache, so calls with the same key share
 * cookies until the Auth lifetime token for that key cancels the entry.
 */
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Serilog;
using System.Net;

namespace Precision.Common.HttpClients.Auth;

internal class DealerCookieProvider
{
    private readonly IAppCache _Cache;
    private const string KEY = "_CookieContainer_";
    readonly ILogger log;
    private readonly LifetimeProvider lifetimeProvider;

    public DealerCookieProvider(IAppCache appCache, LifetimeProvider authLifetimeProvider)
    {
        log = Log.ForContext<DealerCookieProvider>();
        lifetimeProvider = authLifetimeProvider;
        _Cache = appCache;
    }

    private string GetCacheKey(string authKey)
    {
        // For example, authKey "abc" yields "_CookieContainer__abc".
        return $"{KEY}_{authKey}";
    }

    public CookieContainer GetOrCreate(string authKey)
    {
        // Create runs only on a cache miss; later calls return the cached container until
        // eviction.
        return _Cache.GetOrAdd(GetCacheKey(authKey), e => Create(e, authKey));
    }

    private CookieContainer Create(ICacheEntry entry, string authKey)
    {
        var result = new CookieContainer();

        // Expiry depends only on this token being cancelled; no time-based expiration is set.
        var token = new CancellationChangeToken(lifetimeProvider.Get(LifetimeName.Auth, authKey));
        var options = new MemoryCacheEntryOptions()
            .AddExpirationToken(token)
            .RegisterPostEvictionCallback((key, value, reason, state) =>
            {
                log.Debug("{key} removed from cache", entry.Key);
            });

        entry.SetOptions(options);
        entry.SetValue(result);
        log.Debug("{key} added to cache", entry.Key);
        return result;
    }

}

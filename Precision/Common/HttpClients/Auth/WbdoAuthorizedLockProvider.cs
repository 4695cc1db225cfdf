/*
 * Fetches and caches the WBDO authorization response per dealer so that concurrent callers share
 * one request. GetAuthorizationResponse gets an AuthLockData from the shared IAppCache. While that
 * entry holds no response, the caller granted the run posts the authorization request and the
 * others wait on the same lock. The entry, and with it the response, lives until the Auth lifetime
 * for the dealer's auth key ends.
 */
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Precision.Common.Data;
using Precision.Common.HttpClients.Wbdo;
using Serilog;
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients.Auth
{
    internal class WbdoAuthorizedLockProvider
    {
        private readonly ILogger log;
        private readonly LifetimeProvider lifetimeProvider;
        private readonly IAppCache _Cache;
        const string KEY = "_WbdoAuthorizeLock_";

        /// <summary>
        /// FlowLock extended with the fetched response, so the lock and its result share one cache
        /// entry.
        /// </summary>
        private class AuthLockData : FlowLock
        {            
            public AuthorizationResponse AuthData { get; set; }
        }
        


        public WbdoAuthorizedLockProvider(IAppCache appCache, LifetimeProvider authLifetimeProvider)
        {
            log = Log.ForContext<WbdoAuthorizedLockProvider>();
            this._Cache = appCache;
            this.lifetimeProvider = authLifetimeProvider;
        }

        public async Task<AuthorizationResponse> GetAuthorizationResponse(IDealerKey dealer, IWbdoHttpClient client, CancellationToken cancellationToken = default(CancellationToken))
        {
            var data = GetOrCreate(dealer.DealerID, dealer.DealerCode, client.BaseUrl);

            // Double-checked: once a response is cached, the null test skips locking. Only the
            // holder whose lock reports CanRun posts; a caller not granted the run reads whatever
            // AuthData holds after RunOrWait returns.
            if (data.AuthData == null)
            {
                using (var runLock = await data.RunOrWait(cancellationToken))
                {
                    if (runLock.CanRun)
                    {
                        // The «DealerSalesCode» and «UserName» placeholders are the same text as
                        // Keys.SalesCode and Keys.UserName; the dealer is passed along with them
                        // to PostAsync.
                        const string Url = "api/security/v1/sales-code/«DealerSalesCode»/authorization.do?locale=en_US&userLocale=en_US";
                        const string POST_DATA = @"{""cdsId"":""«UserName»"", ""salesCode"":""«DealerSalesCode»""}";

                        // If the post throws, AuthData stays null, the using block still disposes
                        // the lock, and the next call tries again.
                        data.AuthData = await client.PostAsync<string, AuthorizationResponse>(Url, POST_DATA, dealer, cancellationToken);
                    }
                }
            }
            return data.AuthData;
        }

        AuthLockData GetOrCreate(int dealerID, string dealerCode, string baseUrl)
        {            
            var authKey = dealerID.CreateAuthHeaderKey(baseUrl);
            // The cache key uses only the dealer code, e.g. "_WbdoAuthorizeLock__ABC", while the
            // expiry token comes from the auth key built from the dealer ID and base URL.
            return _Cache.GetOrAdd(GetCacheKey(dealerCode), (e) => Create(e, dealerCode, authKey));
        }

        private string GetCacheKey(string dealerCode)
        {
            return KEY + "_" + dealerCode;
        }

        AuthLockData Create(ICacheEntry entry, string dealerCode, string authKey)
        {
            var data = new AuthLockData();
            var authLifetimeToken = new CancellationChangeToken(this.lifetimeProvider.GetOrCreate(LifetimeName.Auth, authKey));                 
            entry.SetOptions(new MemoryCacheEntryOptions()
                            .AddExpirationToken(authLifetimeToken)
                            .RegisterPostEvictionCallback((key, value, reason, state) => log.Debug("{key} removed from cache", entry.Key)));
            entry.SetValue(data);
            log.Debug("{key} added to cache", entry.Key);
            return data;
        }
    }
}

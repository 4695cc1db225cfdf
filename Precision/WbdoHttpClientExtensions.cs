using LazyCache;
using Microsoft.Extensions.Configuration;
using Precision.Common.HttpClients;
using Precision.Common.HttpClients.Auth;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class WbdoHttpClientExtensions
    {
        /// <summary>
        /// Registers <see cref="IWbdoHttpClient"/> beside the client the builder made, with the
        /// login state it keeps per dealer; the base address is the setting "Wbdo:Url".
        /// </summary>
        public static IHttpClientBuilder AddWbdoHttpClient(this IHttpClientBuilder builder)
        {
            var services = builder.Services;
            services.AddSingleton<IAppCache>(_ => new CachingService());
            services.AddSingleton<LifetimeProvider>();
            services.AddSingleton<DealerCookieProvider>();
            services.AddSingleton<WbdoAuthorizedLockProvider>();

            return services.AddHttpClient<IWbdoHttpClient, WbdoHttpClient>((svcs, http) =>
            {
                var config = svcs.GetService<IConfiguration>();
                http.BaseAddress = new Uri(config?["Wbdo:Url"] ?? WbdoHttpClient.DefaultUrl);
            });
        }
    }
}

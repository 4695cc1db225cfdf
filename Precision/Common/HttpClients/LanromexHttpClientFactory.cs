using Microsoft.Extensions.DependencyInjection;

namespace Precision.Common.HttpClients
{
    /// <remarks>
    /// This class may seem odd compared to the native 
    ///   implementations <see cref="IHttpClientFactory"/>.
    ///   
    /// Given it must deal with multiple client authentication 
    ///   strategies meaning the intiial HttpClient can't live for quite the same "time" 
    ///   when using pooling and lifespan.
    /// </remarks>
    internal class LanromexHttpClientFactory<THttpClient, TAuthStrategy> : ILanromexHttpClientFactory<THttpClient, TAuthStrategy>
        where THttpClient : class, ILanromexHttpClientBase
        where TAuthStrategy : ILanromexAuthenticationStrategy, new()
    {
        private readonly IServiceProvider _serviceProvider;

        public LanromexHttpClientFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        public THttpClient GetHttpClient(string baseAddress, string authUrl = null)
        {
            // Each call sets a brand-new TAuthStrategy instance on the resolved client.
            var httpClient = _serviceProvider.GetRequiredService<THttpClient>();

            var strategy = new TAuthStrategy();
            httpClient.AuthenticationStrategy = strategy;

            // A null or empty baseAddress leaves the client's existing BaseUrl in place.
            if (baseAddress.IsNotNullOrEmpty())
                httpClient.BaseUrl = baseAddress;

            // Runs after BaseUrl is assigned so that, without authUrl, the new base address
            // becomes the authentication URL.
            strategy.SetAuthenticationUrl(authUrl ?? httpClient.BaseUrl);

            // Fails when the client is created rather than on its first request if the strategy
            // yields no authentication URI.
            if (strategy.GetAuthenticationUri() == null)
                throw new AuthenticationCriticalFailureException(
                    $"{strategy.GetType().Name}.{nameof(strategy.GetAuthenticationUri)}() must return a value.");

            return httpClient;
        }
    }
}

namespace Precision.Common.HttpClients
{
    /// <summary>
    /// What a request carries for the handlers that authenticate it: the client's authentication
    /// strategy and base address, the dealer, and the auth key (dealer and host) that logins,
    /// cookies and tokens are kept under.
    /// </summary>
    public static class HttpRequestMessageExtensions
    {
        private static readonly HttpRequestOptionsKey<ILanromexAuthenticationStrategy> AuthStrategyKey = new("AuthStrategy");
        private static readonly HttpRequestOptionsKey<string> BaseUrlKey = new("BaseUrl");
        private static readonly HttpRequestOptionsKey<int> DealerIDKey = new("DealerID");
        private static readonly HttpRequestOptionsKey<string> DealerCodeKey = new("DealerCode");
        private static readonly HttpRequestOptionsKey<string> AuthHeaderKey = new("AuthHeaderKey");

        public static void AddAuthStrategy(this HttpRequestMessage request, ILanromexAuthenticationStrategy strategy)
            => request.Options.Set(AuthStrategyKey, strategy);

        public static void AddBaseUrl(this HttpRequestMessage request, string baseUrl)
            => request.Options.Set(BaseUrlKey, baseUrl);

        public static void AddDealer(this HttpRequestMessage request, int dealerID, string dealerCode)
        {
            request.Options.Set(DealerIDKey, dealerID);
            request.Options.Set(DealerCodeKey, dealerCode);
        }

        /// <summary>
        /// From the dealer and the base address (or the request's own host) put on the request.
        /// </summary>
        public static void AddAuthHeaderKey(this HttpRequestMessage request)
        {
            request.Options.TryGetValue(DealerIDKey, out var dealerID);
            request.Options.TryGetValue(BaseUrlKey, out var baseUrl);
            request.Options.Set(AuthHeaderKey, dealerID.CreateAuthHeaderKey(baseUrl ?? request.RequestUri?.Host));
        }

        public static string GetAuthHeaderKey(this HttpRequestMessage request)
            => request.Options.TryGetValue(AuthHeaderKey, out var key) ? key : null;

        /// <summary>
        /// "dealerID@host"; an address is reduced to its host, so "https://h/x/" and "h" give the
        /// same key.
        /// </summary>
        public static string CreateAuthHeaderKey(this int dealerID, string host)
        {
            if (Uri.TryCreate(host, UriKind.Absolute, out var uri))
                host = uri.Host;
            return $"{dealerID}@{host}";
        }
    }
}

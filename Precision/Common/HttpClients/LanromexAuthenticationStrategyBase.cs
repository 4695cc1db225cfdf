using Precision.Common.HttpClients.Auth;
using Serilog;

namespace Precision.Common.HttpClients
{
    /// <summary>
    /// What the authentication strategies share: their logger, the OAuth address they build, and
    /// the Authorization header taken from the token stored for the request's auth key.
    /// </summary>
    public abstract class LanromexAuthenticationStrategyBase : ILanromexAuthenticationStrategy
    {
        protected readonly ILogger log;

        protected LanromexAuthenticationStrategyBase(ILogger log)
        {
            this.log = log;
        }

        /// <summary>
        /// Strategies with a fixed authentication address ignore the one given.
        /// </summary>
        public virtual void SetAuthenticationUrl(string url)
        { }

        public abstract Uri GetAuthenticationUri();

        public abstract bool CanExtractToken(HttpResponseMessage response);

        public abstract Task<bool> ProcessAuthenticationResponseAsync(HttpResponseMessage response, string authKey, ITokenStore tokenStore);

        public virtual void AddAuthHeader(HttpRequestMessage request, ITokenStore tokenStore)
        {
            var token = tokenStore.GetToken(request.GetAuthHeaderKey());
            if (token != null)
                request.Headers.TryAddWithoutValidation("Authorization", token);
        }

        protected static Uri CreateOAuthUri(string endpoint, string clientId, string resource, string responseType, string redirectUrl)
        {
            return new Uri($"{endpoint}?client_id={Uri.EscapeDataString(clientId)}&resource={Uri.EscapeDataString(resource)}"
                + $"&response_type={responseType}&redirect_uri={Uri.EscapeDataString(redirectUrl)}");
        }
    }

    public static class UriExtensions
    {
        /// <summary>
        /// The query's parameters by name, unescaped; a later repeat of a name wins.
        /// </summary>
        public static Dictionary<string, string> ExtractQueryString(this Uri uri)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                result[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
            return result;
        }
    }
}

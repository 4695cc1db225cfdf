using System.Net.Http;
using Newtonsoft.Json;
using Serilog;
using Precision.Common.HttpClients.Auth;
using Precision.Common.Slack;

namespace Precision.Common.HttpClients
{
    internal class LanromexHttpClient : LanromexHttpClientBase, ILanromexHttpClient, ILanromexHttpClientBase
    {
        protected override ILogger log { get; }
        public override string BaseUrl { get; set; }

        public LanromexHttpClient(HttpClient client, DealerCookieProvider provider,
            ISlackHttpClient slack, LifetimeProvider lifetime)
            : base(client, provider, slack, lifetime)
        {
            log = Log.ForContext<LanromexHttpClient>();
        }

        private class CsrftokenResponse
        {
            public string token { get; set; }
        }

        /// <summary>
        /// The token path is relative, so it is appended to BaseUrl with the dealer's auth applied.
        /// A non-success reply throws LanromexAPIException inside GetAsync before any parsing.
        /// </summary>
        public async Task<string> GetCsrfToken(int dealerID, string dealerCode = null, CancellationToken cancellationToken = default)
        {
            const string CsrftokenTemplate = "libs/granite/csrf/token.json";

            var response = await GetAsync(CsrftokenTemplate, dealerID, dealerCode, cancellationToken);

            // Expects a body like {"token": "..."}. Newtonsoft matches the property name
            // case-insensitively.
            var data = JsonConvert.DeserializeObject<CsrftokenResponse>(response);
            return data.token;
        }
    }
}

/*
 * Common contract for Lanromex HTTP clients: a settable authentication strategy and base URL, the
 * underlying HttpClient, and dealer-scoped GET and POST calls. Those calls return either the body
 * text or the raw response. There is also a logout per dealer and host.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Precision.Common.HttpClients.Auth;
using Serilog;

namespace Precision.Common.HttpClients
{
    public interface ILanromexHttpClientBase
    {
        /// <summary>
        /// Settable, so the strategy can be replaced on an existing client.
        /// </summary>
        ILanromexAuthenticationStrategy AuthenticationStrategy { get; set; }
        string BaseUrl { get; set; }
        HttpClient Client { get; }

        Task<string> GetAsync(string url, int dealerID, string dealerCode = null, CancellationToken cancellationToken = default(CancellationToken), IEnumerable<KeyValuePair<string, string>> headers = null);
        Task<HttpResponseMessage> GetResponseAsync(string url, int dealerID, string dealerCode = null, IEnumerable<Cookie> cookies = null, CancellationToken cancellationToken = default(CancellationToken), IEnumerable<KeyValuePair<string, string>> headers = null);
        /// <summary>
        /// dealerID defaults to 0 here but is required by PostSimpleAsync, which returns the raw
        /// HttpResponseMessage instead of the body string.
        /// </summary>
        Task<string> PostAsync<T>(string url, T data, int dealerID = 0, string dealerCode = null, IEnumerable<Cookie> cookies = null, CancellationToken cancellationToken = default(CancellationToken), IEnumerable<KeyValuePair<string, string>> headers = null);
        Task<HttpResponseMessage> PostSimpleAsync<T>(string url, T data, int dealerID, string dealerCode, IEnumerable<System.Net.Cookie> cookies = null, CancellationToken cancellationToken = default(CancellationToken), IEnumerable<KeyValuePair<string, string>> headers = null);
        void Logout(int dealerID, string host);
    }
}

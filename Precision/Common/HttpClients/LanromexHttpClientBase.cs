using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Polly;
using Precision.Common.HttpClients.Auth;
using Precision.Common.HttpClients.Policies;
using Precision.Common.Slack;
using Serilog;

namespace Precision.Common.HttpClients
{
    /// <summary>
    /// A strongly typed HTTP Client that makes request to Lanromex API End points, and add the Appropriate Auth Headers
    /// dervied from the client's <see cref="AuthenticationStrategy"/>.
    /// </summary>
    /// <remarks>
    /// This CLass is designed to be consumed as a singleton and should not require a unique instance per request/account/ or per connection.
    /// This is mostly dervied from the core http client that makes this possible
    /// </remarks> 
    internal abstract class LanromexHttpClientBase : ILanromexHttpClientBase
    {
        private readonly HttpClient client;
        private readonly DealerCookieProvider cookieProvider;
        private readonly ISlackHttpClient slackClient;
        private readonly LifetimeProvider lifetimeProvider;

        protected abstract ILogger log { get; }
        public abstract string BaseUrl { get; set; }

        public bool AsHighPriorityRequest { get; set; }

        public HttpClient Client => client;

        public string GetUrl(string path)
        {
            // Absolute URLs are used unchanged. Anything else is appended to BaseUrl with no
            // separator added, e.g. "base/" + "libs/x" gives "base/libs/x".
            if (Uri.TryCreate(path, UriKind.Absolute, out _))
                return path;
            else
            {
                return BaseUrl + path;
            }
        }

        public ILanromexAuthenticationStrategy AuthenticationStrategy { get; set; }
            = new LanromexAuthentication_Default();

        public LanromexHttpClientBase(HttpClient client, DealerCookieProvider cookieProvider, ISlackHttpClient slack,
            LifetimeProvider lifetimeProvider)
        {
            this.client = client;
            this.cookieProvider = cookieProvider;
            this.slackClient = slack;
            this.lifetimeProvider = lifetimeProvider;
        }

        /// <summary>
        /// Returns the body only on a success status. Any other status throws LanromexAPIException
        /// carrying the cleaned-up body. No cookies or policy context are attached here, unlike the
        /// POST and GetResponseAsync paths.
        /// </summary>
        public virtual async Task<string> GetAsync(string url,
            int dealerID,
            string dealerCode = null,
            CancellationToken cancellationToken = default,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            var requestUrl = GetUrl(url);
            using (var request = new HttpRequestMessage(HttpMethod.Get, requestUrl))
            {
                SetDefaultRequestOptions(request, dealerID, dealerCode);

                // add additional attributes
                if (headers != null)
                    foreach (var header in headers)
                        request.Headers.Add(header.Key, header.Value);

                try
                {
                    // The response is disposed on leaving this block, so the body has to be read
                    // inside it.
                    using (var response = await client.SendAsync(request, cancellationToken))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            return await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            var responseContent = await CleanupErrorResponse(response);
                            var code = (int)response.StatusCode;
                            log.Warning($"API Call Failed. Error Code {code}:{response.ReasonPhrase}  \r\n\t URL:{url}");
                            throw new LanromexAPIException(url, null, responseContent, null);
                        }
                    }
                }
                catch (HttpRequestException ex)
                {
                    // Transport failures are wrapped so callers only need to catch
                    // LanromexAPIException.
                    throw new LanromexAPIException(message: ex.GetErrorMessages(), ex);
                }
                catch (ExecutionRejectedException ex)
                {
                    // Polly's rejection types (open circuit, bulkhead, timeout) derive from this.
                    // They are logged and rethrown unchanged.
                    log.Error("Policy Rejected: {msg}", ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets instrictis (HttpRespones) regardless of it's results.
        /// </summary>
        public virtual async Task<HttpResponseMessage> GetResponseAsync(string url,
            int dealerID,
            string dealerCode = null,
            IEnumerable<Cookie> cookies = null,
            CancellationToken cancellationToken = default,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // The status is not checked and errors are not wrapped. The caller owns the returned
            // response and must dispose it.
            url = GetUrl(url);
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            SetDefaultRequestOptions(request, dealerID, dealerCode);
            // Runs after SetDefaultRequestOptions, which adds the auth header key read here.
            // Cookies go into the container the provider returns for that key, not onto this
            // request.
            AddCookies(cookies, request.GetAuthHeaderKey());

            // add additional attributes
            if (headers != null)
                foreach (var header in headers)
                    request.Headers.Add(header.Key, header.Value);

            // Gives the Polly handlers this client's logger and Slack client for logging and
            // alerts.
            var policyExecutionContext = new Context()
                .WithLogger(log)
                .WithSlack(slackClient);

            // Has to be set before SendAsync so the policy handler picks up this context instead
            // of creating an empty one.
            request.SetPolicyExecutionContext(policyExecutionContext);

            return await client.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// Ordinary error statuses do not throw here; only 451 does. HTML error pages are rewrapped
        /// as a serialized LanromexAPI_Response, and any other body is returned as-is.
        /// </summary>
        public virtual async Task<string> PostAsync<T>(string url, T data, int dealerID, string dealerCode,
            IEnumerable<Cookie> cookies = null,
            CancellationToken cancellationToken = default,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Disposed when this method returns, so every read of the content happens below.
            using var response = await PostSimpleAsync(url, data, dealerID, dealerCode, cookies, cancellationToken, headers);

            var lanromexResult = string.Empty;

            if (response.StatusCode == HttpStatusCode.UnavailableForLegalReasons)
            {
                // Means an Internal Lanromex Server Error has occurred but does not indicate an issue with the request or account details.
                //   Occurs somewhat frequently.
                throw new LanromexAPIException(response.ReasonPhrase);
            }
            else if (!response.IsSuccessStatusCode && response.Content.Headers.ContentType?.MediaType == "text/html")
            {
                // Only HTML error replies are rewrapped. JSON error bodies pass through for the
                // caller to parse.
                var result = new LanromexAPI_Response<object>
                {
                    ErrorMessage = await CleanupErrorResponse(response)
                };

                lanromexResult = JsonConvert.SerializeObject(result); // aka (new failed response)
            }
            else
                lanromexResult = await response.Content.ReadAsStringAsync();

            return lanromexResult;

        }

        public virtual async Task<HttpResponseMessage> PostSimpleAsync<T>(string url, T data, int dealerID, string dealerCode,
          IEnumerable<Cookie> cookies = null,
           CancellationToken cancellationToken = default,
          IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            url = GetUrl(url);

            // The request and its content are disposed when the method returns. The response is
            // returned undisposed, and the caller owns it.
            using var request = new HttpRequestMessage(HttpMethod.Post, url);

            SetDefaultRequestOptions(request, dealerID, dealerCode);

            // Must come after SetDefaultRequestOptions, which stores the auth header key this
            // reads.
            AddCookies(cookies, request.GetAuthHeaderKey());

            // add additional attributes
            if (headers != null)
                foreach (var header in headers)
                    request.Headers.Add(header.Key, header.Value);

            // If the input data is contet already do nothing
            if (data is HttpContent dataContent)
                request.Content = dataContent;
            else if (data is string dataString)
                request.Content = new StringContent(dataString, Encoding.UTF8, "application/json");
            else
            {
                // Other objects get camelCase property names. Strings were already sent unchanged
                // as JSON text, and HttpContent as given.
                var json = JsonConvert.SerializeObject(data, new JsonSerializerSettings
                {
                    // API Expects Camel Case
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                });

                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }

            var policyExecutionContext = new Context()
                .WithLogger(log)
                .WithSlack(slackClient);

            try
            {
                // Set before SendAsync so the Polly handler uses this context with its logger and
                // Slack client.
                request.SetPolicyExecutionContext(policyExecutionContext);

                return await client.SendAsync(request, cancellationToken);
            }
            catch (ExecutionRejectedException ex)
            {
                log.Error("Policy Rejected: {msg}", ex.Message);
                throw;
            }
            catch (HttpRequestException ex)
            {
                throw new LanromexAPIException(message: ex.GetErrorMessages(), ex);
            }
        }

        /// <summary>
        /// Extracts the intended message from the response from Lanromex
        /// </summary>
        protected static async Task<string> CleanupErrorResponse(HttpResponseMessage response)
        {
            var responseStr = await response.Content.ReadAsStringAsync();
            // The first "div" anywhere in the body is used. index must be above 0 because
            // Substring steps back one character to keep the "<". For "<html><div>Bad</div>",
            // index is 7, the substring starts at 6, and the result is "Bad".
            var index = responseStr.IndexOf("div");

            // This attempts to strip the html-ness from the response.
            //   When Lanromex returns errors they are often String-ified HTML responses. Which means many quotations show incorrectly.
            if (index > 0)
            {
                // Only these four tags, newlines and tabs are removed. Any other markup before or
                // after stays in the message.
                responseStr = responseStr
                   .Substring(index - 1)
                   .Replace("<div>", "")
                   .Replace("<span>", "")
                   .Replace("</div>", "")
                   .Replace("</span>", "")
                   .Replace("\n", "")
                   .Replace("\t", "");
            }

            return responseStr;
        }



        #region  Client Invalidation / Provider Methods

        /// <summary>
        /// Kills the lifetime for the <see cref="LifetimeName.Auth"/> for the given
        ///   dealerID using the current <see cref="AuthenticationStrategy"/>.
        /// </summary>
        /// <param name="dealerID"></param>
        /// <param name="host"></param>
        public void Logout(int dealerID, string host)
        {
            // Built the same way as the key on requests for this dealer and host, so the matching
            // Auth lifetime is the one killed.
            var key = HttpRequestMessageExtensions.CreateAuthHeaderKey(dealerID, host);
            lifetimeProvider.Kill(LifetimeName.Auth, key);
        }

        /// <summary>
        /// Adds additional parameters to the Request via the Cookie Container object.
        /// </summary>
        private void AddCookies(IEnumerable<Cookie> cookies, string authKey)
        {
            // Null cookies do nothing, and no container is fetched or created.
            if (cookies != null)
            {
                var container = cookieProvider.GetOrCreate(authKey);
                foreach (var cookie in cookies)
                    container.Add(cookie);
            }
        }

        #endregion

        /// <summary>
        /// Sets the <see cref="AuthenticationStrategy"/> on the given message.
        /// </summary>
        protected void SetDefaultRequestOptions(HttpRequestMessage request, int dealerID, string dealerCode)
        {
            // AddAuthHeaderKey is kept last. It takes no arguments, so it works from what the
            // earlier calls put on the request.
            request.AddAuthStrategy(this.AuthenticationStrategy);
            request.AddBaseUrl(this.BaseUrl);
            request.AddDealer(dealerID, dealerCode);
            request.AddAuthHeaderKey();
        }
    }
}

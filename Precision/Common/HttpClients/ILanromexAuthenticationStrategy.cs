/*
 * Authentication strategy contract: it holds the auth URL, recognizes and processes responses that
 * carry a token, and adds the auth header. It takes the ITokenStore as a parameter on each token
 * call.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Precision.Common.HttpClients.Auth;

namespace Precision.Common.HttpClients
{
    public interface ILanromexAuthenticationStrategy
    {        
        void SetAuthenticationUrl(string url);
        Uri GetAuthenticationUri();
        Task<bool> ProcessAuthenticationResponseAsync(HttpResponseMessage response, string authKey, ITokenStore tokenStore);
        void AddAuthHeader(HttpRequestMessage request, ITokenStore tokenStore);
        bool CanExtractToken(HttpResponseMessage response);
    }
}

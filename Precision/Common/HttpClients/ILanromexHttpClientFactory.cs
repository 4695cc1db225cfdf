/*
 * Factory contract; the new() constraint lets implementations construct the authentication
 * strategy themselves.
 */
using Precision.Common.HttpClients.Auth;

namespace Precision.Common.HttpClients
{
    public interface ILanromexHttpClientFactory<THttpClient, TAuthStrategy>
        where THttpClient : class, ILanromexHttpClientBase
        where TAuthStrategy : ILanromexAuthenticationStrategy, new()

    {
        THttpClient GetHttpClient(string baseAddress, string authUrl = null);
    }
}

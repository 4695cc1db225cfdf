/*
 * Contract that maps an auth key to a CookieContainer.
 */
using System.Net;

namespace Precision.Common.HttpClients.Auth
{
    public interface ICookieProvider
    {
        CookieContainer GetOrCreate(string authKey);
    }
}

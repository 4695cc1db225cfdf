/*
 * Contract for a login client: it logs in, applies a login from a received response, and exposes
 * its HttpClient.
 */
using Polly.Wrap;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients.Auth
{
    public interface ILoginHttpClient
    {
        Task Login(CancellationToken cancellationToken);
        Task InjectLogin(HttpResponseMessage response, CancellationToken cancellationToken);
        HttpClient HttpClient { get; }        
    }

}

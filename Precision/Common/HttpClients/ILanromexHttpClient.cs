/*
 * Extends the Lanromex base client with a CSRF token lookup per dealer; dealerCode is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients
{
    public interface ILanromexHttpClient : ILanromexHttpClientBase
    {        
        Task<string> GetCsrfToken(int dealerID, string dealerCode = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}

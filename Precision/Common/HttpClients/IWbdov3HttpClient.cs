/*
 * Declares a standalone contract with its own BaseUrl instead of the Lanromex base. It covers
 * wholesale authorization, config, controls, status and vehicles, plus typed GET and POST keyed by
 * IDealerKey.
 */
using Precision.Common.Data;
using Precision.Common.Http.Wbdov3;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients
{
    /// <summary>
    /// Web client specifically for the WBDO 3.0 API base format
    /// </summary>
    public interface IWbdov3HttpClient
    {
        string BaseUrl { get; set; }

        Task<WholesaleAuthorizationResponse> GetAuthorizationData(IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken));
        Task<WholesaleConfigResponse> GetWholesaleConfig(IDealerVehicle v, string wholesaleCode, CancellationToken cancellationToken = default(CancellationToken));
        Task<WholesaleControlsResponse[]> GetWholesaleControls(IDealerVehicle v, string wholesaleCode, CancellationToken cancellationToken = default(CancellationToken));
        Task<WholesaleStatusResponse> GetWholesaleStatus(IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// marketCode defaults to Keys.MarketCode ("«marketCode»"), a different placeholder from
        /// Keys.MarketId and Keys.MarketShort.
        /// </summary>
        Task<WholesaleVehicleResponse[]> GetWholesaleVehicles(IDealerKey dealer, string marketCode = Keys.MarketCode, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Unlike IWbdoHttpClient, cookies and headers come before the cancellation token, so pass
        /// the token by name when skipping them.
        /// </summary>
        Task<T> GetAsync<T>(string url, IDealerKey dealer, IEnumerable<Cookie> cookies = null, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<U> PostAsync<T, U>(string url, T data, IDealerKey dealer, IEnumerable<Cookie> cookies = null, IEnumerable<KeyValuePair<string, string>> headers = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}

/*
 * Wraps the dealer-ordering API for typed calls. Each typed GET or POST goes through the inherited
 * string-returning GetAsync or PostAsync, and the JSON text that comes back is deserialized into
 * the requested type with Newtonsoft.Json. The IDealerKey overloads first replace the dealer
 * placeholders in the URL, and in a string body, using Fill. Authorization is handed to the shared
 * WbdoAuthorizedLockProvider, with this client passed along. Every other member throws
 * NotSupportedException as soon as it is called.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Precision.Common.Data;
using Precision.Common.HttpClients.Auth;
using Precision.Common.HttpClients.Wbdo;
using Precision.Common.Slack;
using Serilog;

namespace Precision.Common.HttpClients
{
    /// <summary>
    /// The dealer-ordering web API client. Its base address is the setting "Wbdo:Url" (the API's
    /// own address when not set). Members whose endpoint this program names nowhere throw
    /// <see cref="NotSupportedException"/>; the README lists them.
    /// </summary>
    internal class WbdoHttpClient : LanromexHttpClientBase, IWbdoHttpClient
    {
        /// <summary>
        /// AddWbdoHttpClient falls back to this address when the configuration has no "Wbdo:Url",
        /// so changing it changes the default for every registration.
        /// </summary>
        public const string DefaultUrl = "https://www.ordermanagement.dealerconnection.com/soms/";

        /// <summary>
        /// AddWbdoHttpClient registers this provider as a singleton, so every client instance
        /// shares it, and with it the per-dealer authorization it hands out.
        /// </summary>
        private readonly WbdoAuthorizedLockProvider authorizedLockProvider;

        protected override ILogger log { get; }
        public override string BaseUrl { get; set; }

        public WbdoHttpClient(HttpClient client, DealerCookieProvider provider, ISlackHttpClient slack,
            LifetimeProvider lifetime, WbdoAuthorizedLockProvider authorizedLockProvider)
            : base(client, provider, slack, lifetime)
        {
            log = Log.ForContext<WbdoHttpClient>();
            // Copied from the HttpClient that AddWbdoHttpClient configured; it stays null if the
            // client was built without a BaseAddress.
            BaseUrl = client.BaseAddress?.ToString();
            AuthenticationStrategy = new LanromexAuthentication_WbdoV3();
            this.authorizedLockProvider = authorizedLockProvider;
        }

        /// <summary>
        /// Fills the dealer's keys (<see cref="Keys.DealerCode"/>, <see cref="Keys.SalesCode"/>)
        /// into a URL or request body; the sales code of a dealer vehicle has its division letter,
        /// that of a bare dealer key is its code.
        /// </summary>
        private static string Fill(string text, IDealerKey dealer)
            => text?.Replace(Keys.DealerCode, dealer.DealerCode)
                .Replace(Keys.SalesCode, dealer is IDealerVehicle vehicle ? vehicle.DealerSalesCode : dealer.DealerCode);

        /// <summary>
        /// The exception is returned rather than thrown, so callers write "throw
        /// EndpointNotKnown(...)". For nameof(LoadAllOrders) the message reads "LoadAllOrders: the
        /// program names no endpoint for it."
        /// </summary>
        private static NotSupportedException EndpointNotKnown(string member)
            => new($"{member}: the program names no endpoint for it.");

        /// <summary>
        /// Only the IDealerKey overload works, because the lock provider needs the whole key and
        /// not just the id and code.
        /// </summary>
        public Task<AuthorizationResponse> GetAuthorizationData(int dealerID, string dealerCode, CancellationToken cancellationToken = default)
            => throw new NotSupportedException("Pass IDealerKey instead");

        /// <summary>
        /// The provider receives this client, so any login it performs goes through this instance's
        /// HttpClient and authentication strategy.
        /// </summary>
        public Task<AuthorizationResponse> GetAuthorizationData(IDealerKey dealer, CancellationToken cancellationToken = default)
            => authorizedLockProvider.GetAuthorizationResponse(dealer, this, cancellationToken);

        /// <summary>
        /// Both AuthorizationRequired overloads throw whatever arguments they get; callers must use
        /// GetAuthorizationData instead.
        /// </summary>
        public IWbdoHttpClient AuthorizationRequired(int dealerID, string dealerCode, CancellationToken cancellationToken = default)
            => throw new NotSupportedException("use GetAuthorizationData instead");

        public IWbdoHttpClient AuthorizationRequired(IDealerKey dealer, CancellationToken cancellationToken = default)
            => throw new NotSupportedException("use GetAuthorizationData instead");

        /// <summary>
        /// The URL is passed on unchanged, so any placeholders in it reach the server as they are.
        /// Only the IDealerKey overload fills them.
        /// </summary>
        public async Task<T> GetAsync<T>(string url, int dealerID, string dealerCode = null, CancellationToken cancellationToken = default)
            => JsonConvert.DeserializeObject<T>(await GetAsync(url, dealerID, dealerCode, cancellationToken));

        /// <summary>
        /// Fill runs before the request. A URL containing Keys.DealerCode gets dealer.DealerCode,
        /// and the sales-code slot gets DealerSalesCode for an IDealerVehicle or DealerCode
        /// otherwise. A null URL stays null, because ?. skips the whole Replace chain.
        /// </summary>
        public async Task<T> GetAsync<T>(string url, IDealerKey dealer, CancellationToken cancellationToken = default)
            => JsonConvert.DeserializeObject<T>(await GetAsync(Fill(url, dealer), dealer.DealerID, dealer.DealerCode, cancellationToken));

        /// <summary>
        /// As with the int GetAsync, neither the URL nor the body is filled, and the data is passed
        /// to the base PostAsync as given.
        /// </summary>
        public async Task<U> PostAsync<T, U>(string url, T data, int dealerID, string dealerCode = null, CancellationToken cancellationToken = default, IEnumerable<KeyValuePair<string, string>> headers = null)
            => JsonConvert.DeserializeObject<U>(await PostAsync(url, data, dealerID, dealerCode, null, cancellationToken, headers));

        public async Task<U> PostAsync<T, U>(string url, T data, IDealerKey dealer, CancellationToken cancellationToken = default, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Only a string body has its placeholders filled. Any other object is passed on
            // untouched, so placeholders inside its properties stay as they are.
            object body = data is string text ? Fill(text, dealer) : data;
            return JsonConvert.DeserializeObject<U>(await PostAsync(Fill(url, dealer), body, dealer.DealerID, dealer.DealerCode, null, cancellationToken, headers));
        }

        /// <summary>
        /// From here on, most members are expression-bodied and not async, so they throw
        /// synchronously at the call itself rather than inside a faulted Task.
        /// </summary>
        public Task<TOrders[]> LoadAllUnscheduledOrders<TOrders>(IDealerVehicle v, CancellationToken cancellationToken = default) where TOrders : IWbdoOrder
            => throw EndpointNotKnown(nameof(LoadAllUnscheduledOrders));

        public Task<TOrders[]> LoadAllOrders<TOrders>(IDealerVehicle v, CancellationToken cancellationToken = default) where TOrders : IWbdoOrder
            => throw EndpointNotKnown(nameof(LoadAllOrders));

        public Task<OrderListResponse[]> List_do(IDealerVehicle vehicle, string filter = Filters.All, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(List_do));

        public Task<SubmitVehicleOrderResponse> SubmitVehicleOrder_do(SubmitVehicleOrderRequest request, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(SubmitVehicleOrder_do));

        public Task<SubmitVehicleOrderResponse> SaveVehicleOrder_do(SubmitVehicleOrderRequest request, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(SaveVehicleOrder_do));

        public Task<CancelOrderResponse> Cancel_do(CancelOrderRequest request, IDealerVehicle vehicle, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(Cancel_do));

        public Task<OrderConfiguration> CreateConfig_do(CreateConfigRequest request, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(CreateConfig_do));

        /// <summary>
        /// This overload throws with a pointer to the request-based overload, while the similar
        /// CreateConfig_do overload below throws EndpointNotKnown.
        /// </summary>
        public Task<OrderConfiguration> CreateEntityConfig_do(IDealerVehicle dealerVehicle, string[] features, CancellationToken cancellationToken = default)
            => throw new NotSupportedException("use CreateEntityConfig_do(CreateConfigRequest request) instead");

        public Task<OrderConfiguration> CreateEntityConfig_do(CreateConfigRequest request, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(CreateEntityConfig_do));

        public Task<OrderConfiguration> CreateConfig_do(IDealerVehicle dealerVehicle, string[] features, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(CreateConfig_do));

        /// <summary>
        /// Because Obsolete is marked as an error, code that calls this through the class type does
        /// not compile; any call that still reaches the body throws.
        /// </summary>
        [Obsolete("UpdateConfig_do endpoint is no longer in use", true)]
        public Task<UpdateConfigResponse> UpdateConfig_do(CreateConfigRequest request, CancellationToken cancellationToken = default)
            => throw new NotSupportedException("UpdateConfig_do endpoint is no longer in use");

        /// <summary>
        /// The message points callers elsewhere; nothing is requested, and excludeFuel has no
        /// effect.
        /// </summary>
        public Task<VehicleCatalog[]> WholesaleConfig_do(IDealerVehicle v, CancellationToken cancellationToken = default, bool excludeFuel = false)
            => throw new NotSupportedException("Use wbdov3.GetWholesaleConfig instead");

        public Task<VehicleCatalog[]> OrdersConfig_do(IDealerVehicle v, bool isStockOrder = false, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(OrdersConfig_do));

        public Task<WbdoVehicle[]> GetVehicleLines_do(IDealerKey dealer, string market = Keys.MarketShort, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(GetVehicleLines_do));

        public Task<WholesaleAllocationResponse> LoadAllocationReport_do(IDealerKey dealer, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(LoadAllocationReport_do));

        public Task<string> LoadOrderPreview(IDealerVehicle v, ConfigForExistResponse response, string typeCode, bool IsIR, int modelYear, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(LoadOrderPreview));

        public Task<ConfigForExistResponse> LoadConfigForExistingOrderAsync(IWbdoOrder o, IDealerVehicle vehicle, string[] defaultOptionsToInclude = null, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(LoadConfigForExistingOrderAsync));

        public Task<BaseVehicleViewResponse> BaseVehicleViewConfig_do(BaseVehicleViewRequest request, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(BaseVehicleViewConfig_do));

        public Task<UsefulLink[]> UsefulLinks_do(IDealerKey dealer, CancellationToken cancellationToken = default)
            => throw EndpointNotKnown(nameof(UsefulLinks_do));
    }
}

/*
 * Declares the WBDO client on top of the Lanromex base contract. It covers authorization lookup,
 * typed GET and POST, order listing, vehicle order submit, save and cancel, and configuration
 * creation. It also covers the allocation report, order preview, base vehicle view and useful
 * links. Most calls take an IDealerKey or IDealerVehicle instead of a separate dealer ID and code.
 * Calling a member marked Obsolete with true is a compile error, while members marked without it
 * only produce a warning.
 */
using Precision.Common.Data;
using Precision.Common.HttpClients.Wbdo;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients
{
    public interface IWbdoHttpClient : ILanromexHttpClientBase
    {
        /// <summary>
        /// Calling the int/code overload is a compile error; use the IDealerKey overload below.
        /// </summary>
        [System.Obsolete("Pass IDealerKey instead", true)]
        Task<AuthorizationResponse> GetAuthorizationData(int dealerID, string dealerCode, CancellationToken cancellationToken = default(CancellationToken));
        Task<AuthorizationResponse> GetAuthorizationData(IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Both AuthorizationRequired overloads fail compilation; GetAuthorizationData replaces
        /// them.
        /// </summary>
        [System.Obsolete("use GetAuthorizationData instead", true)]
        IWbdoHttpClient AuthorizationRequired(int dealerID, string dealerCode, CancellationToken cancellationToken = default(CancellationToken));

        [System.Obsolete("use GetAuthorizationData instead", true)]
        IWbdoHttpClient AuthorizationRequired(IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Only a warning: the int/code overload of GetAsync still compiles.
        /// </summary>
        [System.Obsolete("Pass IDealerKey instead")]
        Task<T> GetAsync<T>(string url, int dealerID, string dealerCode = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<T> GetAsync<T>(string url, IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken));

        [System.Obsolete("Pass IDealerKey instead")]
        Task<U> PostAsync<T, U>(string url, T data, int dealerID, string dealerCode = null, CancellationToken cancellationToken = default(CancellationToken), IEnumerable<KeyValuePair<string, string>> headers = null);
        /// <summary>
        /// WbdoAuthorizedLockProvider calls this with T as a JSON string and U as
        /// AuthorizationResponse; headers are optional and default to null.
        /// </summary>
        Task<U> PostAsync<T, U>(string url, T data, IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken), IEnumerable<KeyValuePair<string, string>> headers = null);

        // Order list
        [System.Obsolete("Use List_do instead")]
        Task<TOrders[]> LoadAllUnscheduledOrders<TOrders>(IDealerVehicle v, CancellationToken cancellationToken = default(CancellationToken)) where TOrders : IWbdoOrder;

        /// <summary>
        /// LoadAllOrders and LoadAllUnscheduledOrders only warn when used; List_do is their stated
        /// replacement.
        /// </summary>
        [System.Obsolete("Use List_do instead")]
        Task<TOrders[]> LoadAllOrders<TOrders>(IDealerVehicle v, CancellationToken cancellationToken = default(CancellationToken)) where TOrders : IWbdoOrder;

        /// <summary>
        /// filter defaults to Filters.All ("ALL"); the Filters values are already percent-encoded,
        /// with spaces written as %20, e.g. "ALL%20UNSCHEDULED".
        /// </summary>
        Task<OrderListResponse[]> List_do(IDealerVehicle vehicle, string filter = Filters.All, CancellationToken cancellationToken = default(CancellationToken));

        // Vehicle Order submit
        Task<SubmitVehicleOrderResponse> SubmitVehicleOrder_do(SubmitVehicleOrderRequest request, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Save and submit share SubmitVehicleOrderRequest and SubmitVehicleOrderResponse;
        /// Cancel_do also needs the vehicle alongside its request.
        /// </summary>
        Task<SubmitVehicleOrderResponse> SaveVehicleOrder_do(SubmitVehicleOrderRequest request, CancellationToken cancellationToken = default(CancellationToken));
        Task<CancelOrderResponse> Cancel_do(CancelOrderRequest request, IDealerVehicle vehicle, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// CreateConfig_do has a request overload and an overload taking a vehicle and feature
        /// codes; CreateEntityConfig_do keeps only the request form usable.
        /// </summary>
        Task<OrderConfiguration> CreateConfig_do(CreateConfigRequest request, CancellationToken cancellationToken = default(CancellationToken));

        [System.Obsolete("use  CreateEntityConfig_do(CreateConfigRequest request) instead", true)]
        Task<OrderConfiguration> CreateEntityConfig_do(IDealerVehicle dealerVehicle, string[] features, CancellationToken cancellationToken = default(CancellationToken));

        Task<OrderConfiguration> CreateEntityConfig_do(CreateConfigRequest request, CancellationToken cancellationToken = default(CancellationToken));


        Task<OrderConfiguration> CreateConfig_do(IDealerVehicle dealerVehicle, string[] features, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Calling UpdateConfig_do is a compile error.
        /// </summary>
        [System.Obsolete("UpdateConfig_do endpoint is no longer in use",true)]
        Task<UpdateConfigResponse> UpdateConfig_do(CreateConfigRequest request, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Compile error; IWbdov3HttpClient.GetWholesaleConfig is the stated replacement.
        /// </summary>
        [System.Obsolete("Use wbdov3.GetWholesaleConfig instead", true)]
        Task<VehicleCatalog[]> WholesaleConfig_do(IDealerVehicle v, CancellationToken cancellationToken = default(CancellationToken), bool excludeFuel = false);
        /// <summary>
        /// isStockOrder defaults to false and comes before the cancellation token, unlike most
        /// members here.
        /// </summary>
        Task<VehicleCatalog[]> OrdersConfig_do(IDealerVehicle v, bool isStockOrder = false, CancellationToken cancellationToken = default(CancellationToken));

        // Allocation report        
        Task<WbdoVehicle[]> GetVehicleLines_do(IDealerKey dealer, string market = Keys.MarketShort, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// The allocation report needs only the dealer; GetVehicleLines_do above defaults market to
        /// the Keys.MarketShort placeholder.
        /// </summary>
        Task<WholesaleAllocationResponse> LoadAllocationReport_do(IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken));

        // Fetch order preview
        Task<string> LoadOrderPreview(IDealerVehicle v, ConfigForExistResponse response, string typeCode, bool IsIR, int modelYear, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// defaultOptionsToInclude defaults to null; the returned ConfigForExistResponse is the
        /// type LoadOrderPreview takes, so it can feed that call.
        /// </summary>
        Task<ConfigForExistResponse> LoadConfigForExistingOrderAsync(IWbdoOrder o, IDealerVehicle vehicle, string[] defaultOptionsToInclude = null, CancellationToken cancellationToken = default(CancellationToken));

        // Base Vehicle
        Task<BaseVehicleViewResponse> BaseVehicleViewConfig_do(BaseVehicleViewRequest request, CancellationToken cancellationToken = default(CancellationToken));

        //  Useful Links        
        Task<UsefulLink[]> UsefulLinks_do(IDealerKey dealer, CancellationToken cancellationToken = default(CancellationToken));
    }
}

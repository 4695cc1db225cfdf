/*
 * Builds Wbdo configuration requests through fluent extension methods. A caller starts from a
 * template in Requests, fills dealer, cache and catalog data with ForVehicle, then narrows the
 * request with body code, entity, status, features, event and retail settings, and finally sends
 * it with CreateConfig_do or CreateEntityConfig_do. Constraint, CacheInfo and CatalogInfo are the
 * JSON payload parts those methods write into. Each builder changes the request in place and
 * returns the same instance, so a later call overwrites what an earlier call wrote to the same
 * field.
 */
using Newtonsoft.Json;
using Precision.Common.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients.Wbdo;

/// <summary>
/// The constraint block of a configuration request; its field values are the defaults a new request
/// carries until the builder methods overwrite them.
/// </summary>
public class Constraint
{
    /// <summary>
    /// Required.
    /// </summary>
    [JsonProperty("market")] public readonly string Market = "«MarketShort»";

    /// <summary>
    /// Required.
    /// Default of UNSCHEDULED
    /// </summary>
    [JsonProperty("statusCode")] public string StatusCode = "UNSCHEDULED";

    /// <summary>
    /// Backing store for Entity. It starts empty rather than null, so entity is serialized as an
    /// empty string until a value is set.
    /// </summary>
    private string _Entity = string.Empty;

    /// <summary>
    /// Required.
    /// </summary>
    [JsonProperty("orderType")] public string OrderType = "Stock";

    /// <summary>
    /// Required. Vehicle's Model and BodyStyle
    /// </summary>
    [JsonProperty("vehicleLine")] public string VehicleLine;

    /// <summary>
    /// Always an empty string. NullValueHandling.Ignore only drops nulls, so plantCode is still
    /// written as "" in every payload.
    /// </summary>
    [JsonProperty("plantCode", NullValueHandling = NullValueHandling.Ignore)] public string PlantCode => "";

    [JsonProperty("modelYear")] public int ModelYear;
    [JsonProperty("bodyCode", NullValueHandling = NullValueHandling.Ignore)] public string BodyCode;
    /// <summary>
    /// Setting a non-empty code turns IsEntityBased on, and setting null or empty turns it off. The
    /// flag stays writable on its own, so a later direct assignment can disagree with Entity.
    /// </summary>
    [JsonProperty("entity", NullValueHandling = NullValueHandling.Ignore)] public string Entity
    {
        get => _Entity;
        set { _Entity = value; IsEntityBased = !string.IsNullOrEmpty(value); }
    }
    [JsonProperty("entityBased")] public bool IsEntityBased;

    public Constraint() { }

    /// <summary>
    /// Marked as an error, so any call fails to compile; the message names the builder chain to use
    /// instead.
    /// </summary>
    [Obsolete("Call WithEntity().WithBodyCode().ForVehicle()", true)]
    public Constraint(IWbdoOrder Order)
    {
    }

    [Obsolete("Call WithEntity().ForVehicle().WithStatusCode() and manually set Ordertype", true)]
    public Constraint(IDealerVehicle vehicle, string entity)
    {

    }
}

public class CacheInfo
{
    public CacheInfo() { }
    /// <summary>
    /// Fills one cache entry from the vehicle. A vehicle with an entity does not require a valid
    /// cache, which matches what ForVehicle writes.
    /// </summary>
    public CacheInfo(IVehicle Vehicle)
    {
        this.ConfigKey = Vehicle.ConfigKey;
        this.mYear = Vehicle.ModelAndYear;
        this.IsCacheValidRequired = !Vehicle.HasEntity;
    }
    [JsonProperty(PropertyName = "isCacheValidRequired")] public bool IsCacheValidRequired;
    [JsonProperty(PropertyName = "configKey")] public string ConfigKey;
    [JsonProperty(PropertyName = "mYear")] public string mYear;
    /// <summary>
    /// Sent as an empty string until something assigns a timestamp.
    /// </summary>
    [JsonProperty(PropertyName = "cacheTimestamp")] public string CacheTimestamp = "";
}

public class CatalogInfo
{
    public CatalogInfo() { }

    /// <summary>
    /// Blocked at compile time; ForVehicle fills the same three fields on the request's
    /// CatalogInfo.
    /// </summary>
    [Obsolete("Shouldn't be passing vehicle, use builder instead", true)]
    public CatalogInfo(IVehicle vehicle)
    {
        this.VehicleLine = vehicle.ModelLineId;
        this.ModelYear = vehicle.Year;
        this.Brand = vehicle.Brand;
    }
    [JsonProperty(PropertyName = "modelYear")] public int ModelYear;
    [JsonProperty(PropertyName = "vehicleLine")] public string VehicleLine;
    [JsonProperty(PropertyName = "brand")] public string Brand;
    [JsonProperty(PropertyName = "market")] public readonly string Market = "«MarketShort»";
}

public static class CreateConfigRequestFactory
{
    #region ForVehicle

    /// <summary>
    /// Fills the parts that every IConfigRequest shares: dealer identifiers, the catalog id and the
    /// first cache entry. The request must already hold an entry at index 0 of CacheInfoList,
    /// because nothing here adds one.
    /// </summary>
    public static T ForVehicle<T>(this T request, IDealerVehicle vehicle) where T : IConfigRequest
    {
        request.DealerCode = vehicle.DealerCode;
        request.DealerID = vehicle.DealerID;
        request.VehicleCatalogId = vehicle.CatalogId_Country;

        request.CacheInfoList[0].ConfigKey = vehicle.ConfigKey;
        request.CacheInfoList[0].mYear = vehicle.ModelAndYear;
        request.CacheInfoList[0].IsCacheValidRequired = !vehicle.HasEntity;

        // RegionCode is set only for an IR vehicle whose start date has arrived, compared by day
        // against DateTime.Today. Otherwise the existing RegionCode is left untouched, so a
        // vehicle starting tomorrow keeps whatever the template held.
        if (vehicle.IsIR && DateTime.Today >= vehicle.IRStartDate)
        {
            request.RegionCode = "«RegionCode»";
        }
        return request;
    }

    public static CreateConfigRequest ForVehicle(this CreateConfigRequest request, IDealerVehicle vehicle)
    {
        // The explicit IConfigRequest type argument selects the generic overload above instead of
        // recursing into this one.
        request.ForVehicle<IConfigRequest>(vehicle);


        // Re-applies the retail rules when the order type is already Retail, which clears the
        // Division and any RegionCode the shared step just set.
        if (request._Constraint.OrderType == "Retail") { request.AsRetail(); }

        // Constraint and CatalogInfo both carry the same model line and year, taken from the
        // vehicle.
        request._Constraint.VehicleLine = vehicle.ModelLineId;
        request._Constraint.ModelYear = vehicle.Year;

        request._CatalogInfo.ModelYear = vehicle.Year;
        request._CatalogInfo.VehicleLine = vehicle.ModelLineId;
        request._CatalogInfo.Brand = vehicle.Brand;

        return request;
    }
    #endregion
    #region WithConstraints

    [Obsolete("I don't like this. It sets too many things", true)]
    public static CreateConfigRequest SetConstraint(this CreateConfigRequest request, IWbdoOrder order)
    {

        //statusCode
        if (WbdoTypeCodes.IsNewOrder(order))
        {
            request._Constraint.StatusCode = "NEW";
        }
        else if (order.OrderStatus.Contains("unscheduled", StringComparison.OrdinalIgnoreCase))
        {
            request._Constraint.StatusCode = "UNSCHEDULED";
        }
        else if (order.OrderStatus.Contains("scheduled", StringComparison.OrdinalIgnoreCase))
        {
            // Reached only by a status that contains "scheduled" but not "unscheduled", because
            // the unscheduled test runs first; such a status is sent through unchanged, in its own
            // casing.
            request._Constraint.StatusCode = order.OrderStatus;
        }
        else if (string.IsNullOrEmpty(order.OrderStatus))
        {
            request._Constraint.StatusCode = "UNSCHEDULED";
        }

        // OrderType keeps its current value when the order is neither a stock nor a retail order.
        if (WbdoTypeCodes.IsStockOrder(order))
        {
            request._Constraint.OrderType = "Stock";
        }
        else if (WbdoTypeCodes.IsRetailOrder(order))
        {
            request._Constraint.OrderType = "Retail";
        }
        return request;
    }

    /// <summary>
    /// Null or empty input leaves BodyCode unset, so it stays out of the JSON. Any other value must
    /// be exactly five characters; a four-character code, for example, throws ApplicationException.
    /// </summary>
    public static T WithBodyCode<T>(this T request, string WersBodyCode) where T : CreateConfigRequest
    {
        if (string.IsNullOrEmpty(WersBodyCode)) return request;
        if (WersBodyCode.Length != 5) { throw new ApplicationException("Invalid value for Constraint.BodyCode. '" + WersBodyCode + "' must be a WbdoCode"); }

        request._Constraint.BodyCode = WersBodyCode;
        return request;
    }

    public static T WithStatusCode<T>(this T request, StatusCodes StatusCode) where T : CreateConfigRequest
    {
        // Writes the member name as returned by Enum.ToString.
        request._Constraint.StatusCode = StatusCode.ToString();
        return request;
    }

    public static T RemoveRegionCode<T>(this T request) where T : CreateConfigRequest
    {
        request.RegionCode = null;
        return request;
    }

    /// <summary>
    /// Follows the same empty-input and five-character rules as WithBodyCode. A valid code is
    /// stored as the entity and also added to Features.
    /// </summary>
    public static T WithEntityCode<T>(this T request, string WbdoEntityCode) where T : CreateConfigRequest
    {
        if (string.IsNullOrEmpty(WbdoEntityCode)) { return request; }
        if (WbdoEntityCode.Length != 5) { throw new ApplicationException("Invalid value for Constraint.Entity. '" + WbdoEntityCode + "' must be a WbdoCode"); }
        request._Constraint.Entity = WbdoEntityCode;
        request._Constraint.IsEntityBased = true;

        request.WithFeatures(WbdoEntityCode);
        return request;
    }

    #endregion
    #region WithFeatures

    public static T WithYZKAA<T>(this T request, params string[] features) where T : CreateConfigRequest
    {
        return request.WithFeatures("YZKAA");
    }

    /// <summary>
    /// Wraps each id in a Feature and defers to the overload below, which drops empty ids and ones
    /// already present.
    /// </summary>
    public static T WithFeatures<T>(this T request, params string[] features) where T : CreateConfigRequest
    {
        return request.WithFeatures(features.Select(x => new Feature(x)));
    }

    public static T RemoveFeatures<T>(this T request, params string[] features) where T : CreateConfigRequest
    {
        // Removes every feature whose id is in the list, including repeated entries; ids that are
        // not present are ignored.
        request.Features.RemoveAll(x => features.Contains(x.id));
        return request;
    }

    public static T WithFeatures<T>(this T request, IEnumerable<Feature> selectedFeatures) where T : CreateConfigRequest
    {
        // Keeps only entries that have an id and are not already in Features, compared by
        // Feature's own equality, so adding the same feature twice leaves one copy.
        var distinctSelected = selectedFeatures
            .Where(x => !string.IsNullOrEmpty(x.id))
            .Except(request.Features)
            .Distinct();

        request.Features.AddRange(distinctSelected);

        // Checked again on every call: once feature 1535 is present, each call sets its NP flag
        // and mutex category, whether it was just added or was already there.
        var _ngp = request.Features.FirstOrDefault(x => x.id == "1535");
        if (_ngp != null) { _ngp.NP = "Y"; _ngp.AsMutex().CatagoryId = "518"; }

        return request;
    }


    #endregion

    /// <summary>
    /// Stores the event id and state together; both are overwritten on each call.
    /// </summary>
    public static T WithEventId<T>(this T request, string eventId, string state) where T : CreateConfigRequest
    {
        request.Event = eventId;
        request.State = state;

        return request;
    }

    /// <summary>
    /// Marks the order as retail and drops Division and RegionCode. ForVehicle calls this again
    /// after its own writes when the type is already Retail.
    /// </summary>
    public static T AsRetail<T>(this T request) where T : CreateConfigRequest
    {
        request._Constraint.OrderType = "Retail";
        request.Division = null;
        request.RegionCode = null;

        return request;
    }

    /// <summary>
    /// Records the swap in RemovedFeature and AddedFeature and adds the new id to Features; the old
    /// id is not removed from Features here.
    /// </summary>
    public static ChangeConfigRequest ReplacePrimaryFeature(this ChangeConfigRequest request, string oldId, string newId)
    {
        request.RemovedFeature = oldId;
        request.AddedFeature = newId;

        return request.WithFeatures(newId);

    }

    /// <summary>
    /// Final step of a chain: it hands the built request and token to the client's CreateConfig_do.
    /// The entity variant below differs only in which client method it calls.
    /// </summary>
    public static Task<OrderConfiguration> CreateConfig_do(this CreateConfigRequest request, IWbdoHttpClient api, CancellationToken cancellationToken = default)
    {
        return api.CreateConfig_do(request, cancellationToken);
    }

    public static Task<OrderConfiguration> CreateEntityConfig_do(this CreateConfigRequest request, IWbdoHttpClient api, CancellationToken cancellationToken = default)
    {
        return api.CreateEntityConfig_do(request, cancellationToken);
    }

    /// <summary>
    /// Starting templates for the builder chains.
    /// </summary>
    public static class Requests
    {
        public static CreateConfigRequest StandardRequest()
        {
            // Starts with an empty collection and with entity-based turned off.
            return new CreateConfigRequest([]) { _Constraint = { IsEntityBased = false } };
        }
        public static CreateConfigRequest ToEntityChangeRequest(CreateConfigRequest request)
        {
            // Makes a deep copy of the request through a JSON round trip, so the original stays
            // unchanged; only what serializes survives the copy.
            var _request = Newtonsoft.Json.JsonConvert.DeserializeObject<CreateConfigRequest>(Newtonsoft.Json.JsonConvert.SerializeObject(request));

            // The copy starts with no features, so the entity code added at the end is the only
            // one.
            _request.Features.Clear();
            // We have to overridde the default dealercode value
            _request.DealerCode = request.DealerCode;
            _request.DealerID = request.DealerID;
            // A cleared (retail) division is left out of the JSON, so it is copied too.
            _request.Division = request.Division;

            // Adds the entity as the sole feature; an empty Entity is filtered out by
            // WithFeatures, which leaves Features empty.
            return _request.WithFeatures(request._Constraint.Entity);
        }
        /// <summary>
        /// ExcludedSelection takes the argument, overriding its default of true, while
        /// RetainSelectionFlag keeps its default of true.
        /// </summary>
        public static ChangeConfigRequest StandardChangeRequest(bool wasExcluded)
        {
            return new ChangeConfigRequest
            {
                ExcludedSelection = wasExcluded,
                _Constraint = { IsEntityBased = false },
            };
        }
        public static BaseVehicleViewRequest BaseVehicleRequest(string state, string eventId)
        {
            return new BaseVehicleViewRequest
            {
                State = state,
                Event = eventId
            };
        }
    }
}

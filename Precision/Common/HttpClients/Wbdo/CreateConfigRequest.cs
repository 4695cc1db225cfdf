/*
 * Builds the JSON body of a create-configuration request from the selected features plus
 * constraint and catalog details. The constructors set up Constraint and CatalogInfo, and they
 * filter and extend the feature list. Several JSON values are computed on read: the lock family
 * comes from the constraint's entity, and the event-override flag is set only when an event is
 * present. ThrowIfInvalid must pass before the request is sent, because it checks the catalog and
 * constraint details that the request relies on.
 */
using Newtonsoft.Json;
using Precision.Common.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    public class CreateConfigRequest : IDealerKey, IConfigRequest
    {
        /// <summary>
        /// Obsolete with error set to true, so any code that uses this field fails to compile.
        /// </summary>
        [Obsolete("Use VehicleCatalogId instead", error: true)]
        private readonly string CatalogId;

        [JsonProperty(PropertyName = "catalogInfo")]
        public readonly CatalogInfo _CatalogInfo;

        [JsonProperty(PropertyName = "state", NullValueHandling = NullValueHandling.Ignore)]
        public string? State;

        [JsonProperty(PropertyName = "constraint")]
        public readonly Constraint _Constraint;

        [JsonIgnore]
        public int DealerID { get; set; }

        [JsonIgnore]
        public string DealerCode { get; set; }

        [JsonProperty(PropertyName = "catalogId")]
        public string VehicleCatalogId { get; set; }

        [JsonProperty(PropertyName = "event", NullValueHandling = NullValueHandling.Ignore)]
        public string Event { get; set; }

        /// <summary>
        /// Takes the first three characters of the constraint's entity, e.g. "YZKAB" gives "YZK".
        /// It is null when the entity is empty. This property has no NullValueHandling of its own.
        /// </summary>
        [JsonProperty(PropertyName = "lockFamily")]
        public string LockFamily
        {
            get
            {
                if (false == string.IsNullOrEmpty(_Constraint.Entity))
                {
                    return new string(_Constraint.Entity.Take(3).ToArray());
                }
                return null;
            }
        }

        /// <summary>
        /// Returns true when Event has text, and otherwise null, so the key is left out of the JSON
        /// entirely rather than sent as false.
        /// </summary>
        [JsonProperty(PropertyName = "eventOverrideRequired", NullValueHandling = NullValueHandling.Ignore)]
        public bool? EventOverride
        {
            get
            {
                if (false == string.IsNullOrEmpty(Event))
                {
                    return true;
                }
                else
                {
                    return null;
                }
            }
        }

        [JsonProperty("region", NullValueHandling = NullValueHandling.Ignore)]
        public string RegionCode { get; set; }

        [JsonProperty(PropertyName = "cacheInfoList")]
        public CacheInfo[] CacheInfoList { get; set; } = new[] { new CacheInfo() };

        [JsonProperty(PropertyName = "features")]
        public List<Feature> Features = new List<Feature>();

        [JsonProperty("division", NullValueHandling = NullValueHandling.Ignore)]
        public string Division = "«DivisionShort»";

        public CreateConfigRequest()
        {
            _Constraint = new Constraint();
            _CatalogInfo = new CatalogInfo();
        }

        /// <summary>
        /// selectedFeatures must not be null. Features with empty ids are dropped, and "YZKAA" is
        /// always added. Duplicates are removed by Feature's own equality.
        /// </summary>
        public CreateConfigRequest(IEnumerable<Feature> selectedFeatures)
            :this()
        {
            var features = from x in selectedFeatures
                           where !string.IsNullOrEmpty(x.id)
                           select x;
            features = features.Union(new Feature[]
                {
                    new Feature("YZKAA")
                }).Distinct();
            Features.AddRange(features);
        }

        /// <summary>
        /// Obsolete with error set to true, so any call to this overload fails to compile. It
        /// replaces the readonly constraint and catalog info that this() already set.
        /// </summary>
        [Obsolete("", true)]
        public CreateConfigRequest(Data.IDealerVehicle vehicle, IEnumerable<Feature> selectedFeatures)
            : this(selectedFeatures)
        {
            DealerCode = vehicle.DealerCode;
            DealerID = vehicle.DealerID;
            VehicleCatalogId = vehicle.CatalogId_Country;
            CacheInfoList[0] = new CacheInfo(vehicle);
            var entity = string.Empty;
            if(vehicle.HasEntity)
            {
                // Takes the first selected feature id that starts with "YZ". When no id matches,
                // entity is null, not empty.
                entity = selectedFeatures.Select(x => x.id)
                                         .FirstOrDefault(x => x.StartsWith("YZ"));
            }
            _Constraint = new Constraint(vehicle, entity);
            _CatalogInfo = new CatalogInfo(vehicle);
        }

        /// <summary>
        /// Gathers every problem found and then throws one InvalidOperationException that lists
        /// them all. The request needs a vehicle line, and it needs either a body code or a
        /// non-blank entity.
        /// </summary>
        public void ThrowIfInvalid()
        {
            var msg = string.Empty;
            if (_CatalogInfo.VehicleLine == null)
            {
                msg += $"\r\n{nameof(CatalogInfo)}: .ForVehicle() must be called";
            }
            if (_Constraint.BodyCode == null
                && string.IsNullOrWhiteSpace(_Constraint.Entity)
                )
            {
                msg += $"\r\n{nameof(Constraint)}: .WithBodyCode or .WithEntityCode must be called";
            }

            if (msg.Length > 0)
                throw new InvalidOperationException($"Request Is Invalid" + msg);
        }


    }
}

/*
 * Builds the JSON body of a base vehicle view request and maps the feature list that comes back.
 * Dealer ID and code are kept in memory only and are not written to JSON. The lock family, the
 * classifications and the division are always sent with fixed values. The response exposes its
 * features through an indexer that looks them up by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    public class BaseVehicleViewRequest : IConfigRequest
    {
        [JsonProperty(PropertyName = "state", NullValueHandling = NullValueHandling.Ignore)]
        public string? State;

        [JsonIgnore]
        public int DealerID { get; set; }

        [JsonIgnore]
        public string DealerCode { get; set; }

        [JsonProperty(PropertyName = "catalogId")]
        public string VehicleCatalogId { get; set; }

        [JsonProperty(PropertyName = "event", NullValueHandling = NullValueHandling.Ignore)]
        public string Event { get; set; }

        /// <summary>
        /// A new fixed array is returned on each read. It has no setter, so it cannot be changed
        /// before serialization.
        /// </summary>
        [JsonProperty(PropertyName = "lockFamily", NullValueHandling = NullValueHandling.Ignore)]
        public string[] LockFamily => new[] { "YZK" };

        [JsonProperty(PropertyName = "classifications")]
        public string[] Classifications => new[] { "bd" };

        [JsonProperty("region", NullValueHandling = NullValueHandling.Ignore)]
        public string RegionCode { get; set; }

        /// <summary>
        /// Starts with one default CacheInfo, so index 0 exists before any caller replaces it.
        /// </summary>
        [JsonProperty(PropertyName = "cacheInfoList")]
        public CacheInfo[] CacheInfoList { get; set; } = new[] { new CacheInfo() };

        [JsonProperty("division")]
        public string Division = "«DivisionShort»";
    }

    public class BaseVehicleViewResponse
    {
        [JsonProperty("featureGroup")]
        [JsonConverter(typeof(JSONConverters.FeatureDictionaryConverter))]
        public List<Feature> Features = new List<Feature>();

        /// <summary>
        /// Uses First, so an id that matches no feature throws InvalidOperationException instead of
        /// returning null.
        /// </summary>
        public Feature this[string id]
            => Features.First(x => x.id == id);
        private class FeaturesCollection
        {
            [JsonProperty("Features")]
            [JsonConverter(typeof(JSONConverters.FeatureDictionaryConverter))]
            public List<Feature> Features = new List<Feature>();
        }
    }
}

using Newtonsoft.Json;

namespace Precision.Common.HttpClients.Wbdo
{
    /// <summary>
    /// A feature of a vehicle configuration: its id, description and the category it belongs to.
    /// </summary>
    public class BaseFeature
    {
        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("desc")]
        public string Desc { get; set; }

        [JsonProperty("groupId")]
        public string CatagoryId { get; set; }
    }

    /// <summary>
    /// A feature with its state in the configuration (see <see cref="FeatureStates"/>).
    /// </summary>
    public class Feature : BaseFeature
    {
        public Feature()
        { }

        public Feature(string id)
        {
            this.id = id;
        }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("availOnEntity")]
        public bool AvailOnEntity { get; set; }

        [JsonProperty("np", NullValueHandling = NullValueHandling.Ignore)]
        public string NP { get; set; }

        [JsonProperty("mutex")]
        public bool IsMutex { get; set; }

        /// <summary>
        /// Marks the feature as one that excludes the others of its category.
        /// </summary>
        public Feature AsMutex()
        {
            IsMutex = true;
            return this;
        }
    }

    public static class CatalogIdExtensions
    {
        /// <summary>
        /// The vehicle line of a catalog id such as "WANAB-P7A-2025-…": "P7A".
        /// </summary>
        public static string GetVehicleLine(this string catalogId) => catalogId.Split('-')[1];

        /// <summary>
        /// The model year of a catalog id such as "WANAB-P7A-2025-…": 2025.
        /// </summary>
        public static int GetModelYear(this string catalogId) => int.Parse(catalogId.Split('-')[2]);
    }

    /// <summary>
    /// A feature of the older configuration responses, stamped with the catalog it came from.
    /// </summary>
    public class LanromexFeature : ILanromexFeature
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("desc")]
        public string Description { get; set; }

        [JsonProperty("catalogId")]
        public string CatalogId { get; set; }
    }

    /// <summary>
    /// A message the API returns with a response: where it comes from and its text.
    /// </summary>
    public class LanromexAPIMessage
    {
        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Responses of members that nothing in this program calls; their fields are read nowhere.
    /// </summary>
    public class VehicleCatalog
    { }

    public class WbdoVehicle
    { }

    public class WholesaleAllocationResponse
    { }
}

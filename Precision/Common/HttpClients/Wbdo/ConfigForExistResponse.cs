/*
 * Holds a deserialized configuration response for an existing order: order details, configuration
 * feature groups and any API messages. The feature lists are built by unioning the ConfigDetails
 * groups. AllSaveableFeatures and EveryFeature each cache their first result in their own field,
 * while GetOptions rebuilds its list on every call. SelectedFeatures filters the cached saveable
 * list, and GetFeatureHash digests the sorted ids from EveryFeature. The nested types shape the
 * order-detail section, including the retail supplement that OrderExtensions serializes.
 */
using Precision.Common.Data.JSONConverters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Precision.Common.Data;
using Serilog;
using System.Security.Cryptography;
using System.Text;

namespace Precision.Common.HttpClients.Wbdo
{
    public class ConfigForExistResponse
    {
        /// <summary>
        /// Matched case-sensitively by SelectedFeatures, so a state of "selected" is not treated as
        /// selectable.
        /// </summary>
        private static readonly string[] SelectableStates = ["SELECTED", "INCLUDED"];
        /// <summary>
        /// Cache for AllSaveableFeatures, filled on first read and never cleared here; later
        /// changes to ConfigDetails are not reflected unless this is set back to null.
        /// </summary>
        public Feature[] _AllFeatures;
        /// <summary>
        /// Separate cache for EveryFeature, filled and kept the same way.
        /// </summary>
        private Feature[] _EveryFeature;
        public OrderDetail OrderDetails;
        public OrderConfiguration ConfigDetails;
        [JsonProperty("messages")]
        public LanromexAPIMessage[] Messages;

        /// <summary>
        /// Reads through OrderDetails, so it throws NullReferenceException when the response has no
        /// order section.
        /// </summary>
        public string CvosOrderRefID => OrderDetails.CvosOrderRefId;
        public string StateId => ConfigDetails.StateId;
        [Obsolete("Use FeatureCodes instead")]
        public IEnumerable<Feature> AllSaveableFeatures
        {
            // A null group other than TuToneA or TuToneB makes Union throw ArgumentNullException;
            // the two-tone groups are swapped for empty arrays. Base features become new Feature
            // objects marked SELECTED and available, keeping only the id, so they pass the state
            // filters used later.
            get
            {
                // self hydrating collection
                if (_AllFeatures == null)
                {
                    // Union drops duplicates by Feature equality, so a feature listed in two
                    // groups appears once only if Feature compares by value. The result is cached
                    // in _AllFeatures.
                    _AllFeatures = ConfigDetails.acrs
                    .Union(ConfigDetails.Additional)
                    .Union(ConfigDetails.Pep)
                    .Union(ConfigDetails.EquipmentGroupOptions)
                    .Union(ConfigDetails.FreeStandingOptions)
                    .Union(ConfigDetails.FreeStandingPackages)
                    .Union(ConfigDetails.Paints)
                    .Union(ConfigDetails.Trims)
                    .Union(ConfigDetails.BaseFeatures
                                        .Select(x => new Feature { id = x.id, State = "SELECTED", AvailOnEntity = true }))
                    .Union(ConfigDetails.TuToneA ?? ([]))
                    .Union(ConfigDetails.TuToneB ?? ([]))
                    .ToArray();
                }
                return _AllFeatures;
            }
        }

        /// <summary>
        /// Same list as AllSaveableFeatures plus FleetOptions, cached apart from it.
        /// </summary>
        public IEnumerable<Feature> EveryFeature
        {
            get
            {
                // self hydrating collection
                if (_EveryFeature == null)
                {
                    // Differs from AllSaveableFeatures only by FleetOptions, so GetFeatureHash
                    // also reacts to fleet option state.
                    _EveryFeature = ConfigDetails.acrs
                    .Union(ConfigDetails.Additional)
                    .Union(ConfigDetails.Pep)
                    .Union(ConfigDetails.EquipmentGroupOptions)
                    .Union(ConfigDetails.FleetOptions)
                    .Union(ConfigDetails.FreeStandingOptions)
                    .Union(ConfigDetails.FreeStandingPackages)
                    .Union(ConfigDetails.Paints)
                    .Union(ConfigDetails.Trims)
                    .Union(ConfigDetails.BaseFeatures
                                        .Select(x => new Feature { id = x.id, State = "SELECTED", AvailOnEntity = true }))
                    .Union(ConfigDetails.TuToneA ?? ([]))
                    .Union(ConfigDetails.TuToneB ?? ([]))
                    .ToArray();
                }
                return _EveryFeature;
            }
        }

        /// <summary>
        /// Leaves out Pep, Paints, Trims and BaseFeatures, and builds a fresh array on each call.
        /// States are compared case-sensitively, and calling with no states returns an empty array.
        /// </summary>
        public IEnumerable<Feature> GetOptions(params string[] States)
        {
            return ConfigDetails.acrs
                .Union(ConfigDetails.Additional)
                .Union(ConfigDetails.EquipmentGroupOptions)
                .Union(ConfigDetails.FleetOptions)
                .Union(ConfigDetails.FreeStandingOptions)
                .Union(ConfigDetails.FreeStandingPackages)
                .Union(ConfigDetails.TuToneA ?? ([]))
                .Union(ConfigDetails.TuToneB ?? ([]))
                .Where(x => States.Contains(x.State)).ToArray();
        }

        [Obsolete("Use FeatureCodes instead")]
        public IEnumerable<Feature> SelectedFeatures
        {
            get
            {
                // Only exceptions thrown while the saveable list is built, such as a null group,
                // fall back to an empty result; the Where itself runs lazily when the caller
                // enumerates.
                try
                {
                    // A null Desc counts as not starting with "less", so that feature is kept.
                    // Example: State "INCLUDED" with Desc "Less Sunroof" is dropped; State
                    // "SELECTED" with a null Desc is kept.
                    return AllSaveableFeatures.Where(x => SelectableStates.Contains(x.State) && !(x.Desc?.StartsWith("less", StringComparison.OrdinalIgnoreCase) ?? false));
                }
                catch (Exception)
                {
                    return Array.Empty<Feature>();
                }
            }
        }

        public bool HasErrors => (Messages?.Length ?? 0) > 0;

        /// <summary>
        /// True when any message text contains the removal phrase, ignoring case.
        /// </summary>
        public bool IsOldOrder => HasErrors && Messages.Any(x => x.Value.Contains("The order will be removed", StringComparison.OrdinalIgnoreCase));

        public string GetErrorText()
        {
            if (!HasErrors)
                return null;
            // Example: Source "Order" and Value "Not found" become Order: 'Not found'; entries are
            // separated by CRLF.
            var values = Messages.Select(x => x.Source + ": '" + x.Value + "'").ToArray();
            return string.Join("\r\n", values);
        }

        public string GetFeatureHash()
        {
            // Unlike in SelectedFeatures, these states match ignoring case, and DEFAULT features
            // count too.
            string[] states = ["SELECTED", "INCLUDED", "DEFAULT"];
            // Deduplicating and sorting the ids makes the digest independent of group order and
            // repeats, so the same selection yields the same hash. Example: ids B, A, A reduce to
            // A then B before they are joined.
            var featureIds = EveryFeature.Where(x => states.Contains(x.State, StringComparer.OrdinalIgnoreCase)).Select(x => x.id).ToHashSet().OrderBy(x => x).StringJoin(",");

            using (var sha256 = SHA256.Create())
            {
                var sourceBytes = Encoding.UTF8.GetBytes(featureIds);
                var hashBytes = sha256.ComputeHash(sourceBytes);
                StringBuilder builder = new StringBuilder();
                foreach (var b in hashBytes)
                {
                    // Each byte becomes two lowercase hex digits, giving a 64-character string for
                    // the 32-byte SHA-256 digest.
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        public class OrderDetail
        {
            public string CvosOrderRefId;
            public string SobOrderRefId;
            public string OrderSource;

            /// <summary>
            /// Keeps its initializer value of true when the JSON has no amendable field;
            /// SetWbdoDetails reads it only for orders whose status starts with Scheduled.
            /// </summary>
            [JsonProperty("amendable")]
            public bool Amendable { get; set; } = true;
            public string PlantCode;
            public DateTime? CreatedDate;
            public string UpdatedBy;
            [JsonProperty("UpdatedTs")]
            [JsonConverter(typeof(DateTimeOffsetToLocalDateTimeConverter))]
            public DateTime? UpdatedTs;
            public DateTime? CreatedTs;
            public string EventId;
            public string Event;
            public string DealerOrderNumber;
            public string PriorityCode;
            public RetailOrderInfo Suppl { get; set; }
        }

        public class RetailOrderInfo
        {
            [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
            public string Firstname;
            /// <summary>
            /// NullValueHandling.Ignore leaves null fields out of the serialized supplement, which
            /// is why SetWbdoDetails turns an empty Lastname into null.
            /// </summary>
            [JsonProperty("lastname", NullValueHandling = NullValueHandling.Ignore)]
            public string Lastname;

            /// <summary>
            /// Derived only and not serialized. Example: Firstname "Ann" with no Lastname gives
            /// "Ann __"; both missing gives "Unknown __".
            /// </summary>
            [JsonIgnore]
            public string CustomerName => (Firstname ?? "Unknown") + " " + (Lastname ?? "__");

            [JsonProperty("customerId", NullValueHandling = NullValueHandling.Ignore)]
            public string customerId;
            [JsonProperty("dealerEmailAddress", NullValueHandling = NullValueHandling.Ignore)]
            public string dealerEmailAddress;
            [JsonProperty("remarks", NullValueHandling = NullValueHandling.Ignore)]
            public string Remarks;
            [JsonProperty("narrativeShipToAddress", NullValueHandling = NullValueHandling.Ignore)]
            public NarrativeShipToAddressInfo NarrativeShipToAddress;
            [JsonProperty("shipTo", NullValueHandling = NullValueHandling.Ignore)]
            public ShipToInfo ShipTo;
        }
        public class ShipToInfo
        {
            [JsonProperty("salesCode", NullValueHandling = NullValueHandling.Ignore)]
            public string SalesCode;
        }
        public class NarrativeShipToAddressInfo
        {
            [JsonProperty("name")]
            public string Name;
            [JsonProperty("street")]
            public string Street;
            [JsonProperty("city")]
            public string City;
            [JsonProperty("state")]
            public string State;
        }
    }
}

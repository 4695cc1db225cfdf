/*
 * Extends the shared order fields with the full set of order details, implementing both IOrder and
 * IFilterable. It adds identifiers, dates, status fields and option data. Many members are bound
 * by Newtonsoft.Json to JSON keys that differ from their names, so a payload is matched by those
 * keys. One member is left out of serialization entirely.
 */
namespace Precision.Common.Data
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq.Expressions;

    public interface IWbdoOrder : IOrder, IFilterable
    {
        [JsonProperty("BodyId")]
        string BodyID { get; set; }

        string Brand { get; set; }

        DateTime? BuildDate { get; set; }

        DateTime? BuildWeek { get; set; }

        string CatalogCode { get; set; }

        DateTime? DetailsDownloadedOn { get; set; }

        [JsonProperty("EngineId")]
        string EngineID { get; set; }

        string HiddenOptions { get; set; }

        bool IsAmendable { get; set; }

        DateTime LastSeenInWbdo { get; set; }

        [JsonProperty("mofferId")]
        string MarketOfferingId { get; set; }

        string Messages { get; set; }

        string ModelLineId { get; set; }

        short ModelYear { get; set; }

        string OptionCodes { get; set; }

        string OptionIDs { get; set; }

        string OrderSource { get; set; }

        [JsonProperty("status")]
        string OrderStatus { get; set; }

        [JsonProperty("type")]
        string OrderType { get; set; }

        string OrderTypeName { get; set; }

        [JsonProperty("PaintId")]
        string PaintID { get; set; }

        /// <summary>
        /// PepID binds to the JSON key CodeId, not to a key containing Pep.
        /// </summary>
        [JsonProperty("CodeId")]
        string PepID { get; set; }

        [JsonProperty("svsamindicator")]
        string PreviewStatus { get; set; }

        string RetailCustomerName { get; set; }

        /// <summary>
        /// JsonIgnore keeps this out of Newtonsoft serialization and deserialization, so it must be
        /// filled and read by code rather than JSON.
        /// </summary>
        [JsonIgnore]
        string SupplementalJson { get; set; }

        DateTime SummaryDownloadedOn { get; set; }

        [JsonProperty("TransmissionId")]
        string TransmissionID { get; set; }

        [JsonProperty("TrimId")]
        string TrimID { get; set; }

        [JsonProperty("updatedTimestamp")]
        DateTime? UpdatedTs { get; set; }

        string Vin { get; set; }

        DateTime? WbdoCreatedDate2 { get; set; }

        [JsonProperty("createdTimestamp")]
        DateTime? WbdoCreatedTs { get; set; }

        [JsonProperty("WheelBaseId")]
        string WheelbaseID { get; set; }

        string FeatureHash { get; set; }

        /// <summary>
        /// Any class meets these three members through object's own methods, so implementers need
        /// no extra code unless they override them.
        /// </summary>
        bool Equals(object obj);
        int GetHashCode();
        string ToString();
    }
}

/*
 * Binds and validates a batch of dealer orders from JSON. A SaveOrdersDTO holds the dealer, the
 * model year and the vehicle, the orders to save and the reference ids to delete. Each OrderDTO is
 * filled by Newtonsoft.Json and checked with data-annotation attributes, and many of its text
 * fields pass through TrimmingConverter. Two private setter-only properties accept other JSON key
 * names and copy their values into the public order reference and order number.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.HttpClients.Models
{
    public class OrderOptionDTO
    {
        public string CvosOrderRefId { get; set; }
        public DateTime? UpdatedTs { get; set; }
        public IEnumerable<string> Features { get; set; }
    }

    public class SaveOrdersDTO
    {
        [Required]
        public string DealerCode { get; set; }
        [Required]
        public short ModelYear { get; set; }
        [Required]
        public string VehicleName { get; set; }
        [Required]
        public OrderDTO[] Orders { get; set; } = new OrderDTO[0];
        [JsonProperty("deleteCvosIds")]
        public string[] DeleteCvosIds { get; set; } = new string[0];
        public string? CreatedBy { get; set; }
    }

    public class OrderDTO
    {
        /// <summary>
        /// Lets the JSON key "CvosOrderRefId" fill CvosOrderRefId as well as "cvosOrderReference"
        /// does. A null value is ignored, so it cannot clear a reference that the other key has
        /// already set. When both keys carry values, the one read last wins.
        /// </summary>
        [JsonProperty("CvosOrderRefId")]
        private string cvosOrderReference
        {
            set { if (value != null) { this.CvosOrderRefId = value; } }
        }
        [JsonProperty("deleteCvosId")]
        public string DeleteCvosId { get; set; }
        [JsonProperty("cvosOrderReference")]
        public string CvosOrderRefId { get; set; }
        /// <summary>
        /// RegularExpressionAttribute must match the whole value, so exactly four characters pass:
        /// a word character, two digits, then a word character, e.g. "A12B". Null or empty text is
        /// left to Required.
        /// </summary>
        [Required, RegularExpression(@"\w\d\d\w", ErrorMessage = "Order number is invalid"), JsonProperty("orderNumber")]
        public string OrderNumber { get; set; }
        /// <summary>
        /// Accepts the key "OrderNo" as another name for the order number. It overwrites
        /// OrderNumber even when its value is null.
        /// </summary>
        [JsonProperty(), Required]
        private string? OrderNo
        {
            set { this.OrderNumber = value; }
        }
        [Required, JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string Priority { get; set; }
        public DateTime? UpdatedTs { get; set; }
        [Required, JsonProperty("body"), JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string Body { get; set; }
        [JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string? Engine { get; set; }
        [JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string? Wheelbase { get; set; }
        [Required, JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string[] Options { get; set; }
        [JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string? Entity { get; set; }
        /// <summary>
        /// Bound from the upper-case key "PEP".
        /// </summary>
        [Required, JsonProperty("PEP"), JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string Pep { get; set; }
        [Required, JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string Paint { get; set; }
        [JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string? Transmission { get; set; }
        [Required, JsonProperty("trim"), JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string Trim { get; set; }
        [JsonConverter(typeof(JSONConverters.TrimmingConverter))]
        public string? Powertrain { get; set; }
        public string? Comment { get; set; }
        public string? Progress { get; set; }
        public string? MarketOffering { get; set; }

    }
}

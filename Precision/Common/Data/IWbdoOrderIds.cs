/*
 * Groups the identifier fields of an order with their JSON key names. Obsolete with the error flag
 * makes any reference fail compilation; IWbdoOrder declares these same members and keys.
 */
namespace Precision.Common.Data
{
    using System;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Newtonsoft.Json;
    using Serilog;
    using Microsoft.EntityFrameworkCore;
    using System.Linq.Expressions;

    using System.ComponentModel.DataAnnotations;


    [Obsolete("Use IWbdoOrder instead", true)]
    public interface IWbdoOrderIds
    {
        [JsonProperty("BodyId")]
        string BodyID { get; set; }

        [JsonProperty("EngineId")]
        string EngineID { get; set; }

        [JsonProperty("PaintId")]
        string PaintID { get; set; }

        /// <summary>
        /// The JSON key CodeId is bound to PepID, as in IWbdoOrder.
        /// </summary>
        [JsonProperty("CodeId")]
        string PepID { get; set; }

        [JsonProperty("TransmissionId")]
        string TransmissionID { get; set; }

        [JsonProperty("TrimId")]
        string TrimID { get; set; }

        [JsonProperty("WheelBaseId")]
        string WheelbaseID { get; set; }

        [JsonProperty("mofferId")]
        string MarketOfferingId { get; set; }

        string OptionIDs { get; set; }
    }
}

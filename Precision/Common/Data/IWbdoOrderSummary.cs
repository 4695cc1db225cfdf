namespace Precision.Common.Data
{
    #region using

    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Linq.Expressions;

    #endregion

    /// <summary>
    /// iwow.last_updated is removed, because while parsing the json,in some cases, we are inheriting it from another and
    /// setting it.
    /// </summary>
    [Obsolete("Use IWbdoOrder instead", true)]
    public interface IWbdoOrderSummary : IDealerKey, IWbdoOrderIds
    {
        /// <summary>
        /// Hides the DealerID inherited from IDealerKey; callers through either interface see
        /// separate members unless an implementer maps both.
        /// </summary>
        new int DealerID { get; set; }

        string DealerCode { get; set; }

        string OrderSource { get; set; }

        string VehicleKey { get; set; }

        string VehicleCatalogId { get; set; }

        string ModelLineId { get; set; }

        string Brand { get; set; }

        string VehicleName { get; set; }

        /// <summary>
        /// Example values: Regular, Hold, Placement, Swap, ...
        /// </summary>
        [JsonProperty("type")]
        string OrderType { get; set; }

        /// <summary>
        /// Could be Standard, Pre-Built etc.,
        /// </summary>
        string OrderTypeName { get; set; }

        [JsonProperty("cvosOrderReference")]
        string CvosOrderRefId { get; set; }

        string Priority { get; set; }

        /// <summary>
        /// Read-only here, while IWbdoOrder exposes a setter.
        /// </summary>
        short ModelYear { get; }

        string Vin { get; set; }

        [JsonProperty("OrderNo")]
        string OrderNumber { get; set; }

        [JsonProperty("status")]
        string OrderStatus { get; set; }

        /// <summary>
        /// Note: This is different from the "updatedTimestamp" that's inside iwo.Supplemental json and that property
        /// is the order's last updated in WBDO.
        /// FAD_Timestamps.[OrderNumber].lastUpdated property is just a record locator, where we stored the last WBDO
        /// timestamp for the order (near real time)
        /// </summary>
        [JsonProperty("updatedTimestamp")]
        DateTime? UpdatedTs { get; set; }

        /// <summary>
        /// Internal tracking field, whenever we see the order, we update the time-stamp of when we have seen the order.
        /// This follows NOW() w/ Store Proc only, not in Order.Properties where it is wired to ORM/EF
        /// </summary>
        DateTime LastSeenInWbdo { get; set; }

        /// <summary>
        /// No JsonProperty here, so this member maps by its own name rather than "svsamindicator".
        /// </summary>
        string PreviewStatus { get; set; }

        DateTime? BuildDate { get; set; }

        DateTime? BuildWeek { get; set; }

        [JsonProperty("createdTimestamp")]
        DateTime? WbdoCreatedTs { get; set; }

        DateTime SummaryDownloadedOn { get; set; }

        string Messages { get; set; }
    }
}

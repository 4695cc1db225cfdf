/*
 * Groups an order's descriptive name fields; the error-flagged Obsolete attribute makes any use
 * fail to compile.
 */
namespace Precision.Common.Data
{
    using System;

    using Newtonsoft.Json;


    [Obsolete("Use IWbdoOrder instead", true)]
    public interface IWbdoOrderNames
    {
        /// <summary>
        /// Unlike IOrder.Body, which has no key override, this maps to BodySaleCode.
        /// </summary>
        [JsonProperty("BodySaleCode")]
        string Body { get; set; }

        string Engine { get; set; }

        string Paint { get; set; }

        string Powertrain { get; set; }

        string Transmission { get; set; }

        string Trim { get; set; }

        string Wheelbase { get; set; }

        [JsonProperty("code")]
        string Pep { get; set; }

        [JsonProperty("Entity")]
        string MarketOffering { get; set; }

        string OptionCodes { get; set; }
    }
}

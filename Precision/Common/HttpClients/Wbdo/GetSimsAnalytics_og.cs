/*
 * Defines the JSON request and response for a SIMS analytics lookup. The request takes the dealer
 * code and market from Keys and the model year and model line from the vehicle, with a fixed en-US
 * locale, and the response returns named report links along with a code and a message.
 */
using Newtonsoft.Json;
using Precision.Common.Data;
using System;

namespace Precision.Common.HttpClients.Wbdo;

public class GetSimsAnalyticsOG_Request
{
    public GetSimsAnalyticsOG_Request(IVehicle vehicle)
    {
        this.DealerCode = Keys.SalesCode;
        this.Market = Keys.MarketShort;
        this.ModelYear = vehicle.Year;
        this.WERSCode = vehicle.ModelLineId;
    }

    [JsonProperty(PropertyName = "DealerCode")]
    public string DealerCode { get; set; }

    [JsonProperty("Locale")]
    public string Locale => "en-US";

    [JsonProperty("Market")]
    public string Market { get; set; }

    [JsonProperty("ModelYear")]
    public int ModelYear { get; set; }

    [JsonProperty("WERSCode")]
    public string WERSCode { get; set; }
}

public class GetSimsAnalyticOg_Response
{
    [JsonProperty("reports")]
    public Report[] Reports { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }


    public class Report
    {
        [JsonProperty("reportName")]
        public string ReportName { get; set; }

        /// <summary>
        /// Newtonsoft parses the string value into a Uri during deserialization.
        /// </summary>
        [JsonProperty("reportURL")]
        public Uri ReportUrl { get; set; }
    }
}

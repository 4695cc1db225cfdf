/*
 * Data shape that Newtonsoft.Json fills from a wholesale status payload.
 */
using System.Diagnostics.CodeAnalysis;

namespace Precision.Common.Http.Wbdov3;

[ExcludeFromCodeCoverage]
public class WholesaleStatusResponse
{
    /// <summary>
    /// The JSON key wholesaleStatus is read as a boolean and exposed as IsOpen.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("wholesaleStatus")]
    public bool IsOpen { get; set; }

    [Newtonsoft.Json.JsonProperty("controlOverrideStatus")]
    public bool ControlOverrideStatus { get; set; }

    [Newtonsoft.Json.JsonProperty("month")]
    public string Month { get; set; }

    [Newtonsoft.Json.JsonProperty("endDate")]
    public DateTimeOffset EndDate { get; set; }
}

/*
 * Data shape that Newtonsoft.Json fills from a wholesale control entry: a feature and its
 * description, a list of config codes, a decimal mix rate, an integer target, RegAllocVlCode and a
 * control type.
 */
using System.Diagnostics.CodeAnalysis;

namespace Precision.Common.Http.Wbdov3;

[ExcludeFromCodeCoverage]
public class WholesaleControlsResponse
{
    [Newtonsoft.Json.JsonProperty("feature")]
    public string Feature { get; set; }

    [Newtonsoft.Json.JsonProperty("description")]
    public string Description { get; set; }

    [Newtonsoft.Json.JsonProperty("configCodes")]
    public string[] ConfigCodes { get; set; }

    [Newtonsoft.Json.JsonProperty("controlMixRate")]
    public decimal ControlMixRate { get; set; }

    [Newtonsoft.Json.JsonProperty("target")]
    public int Target { get; set; }

    [Newtonsoft.Json.JsonProperty("regAllocVlCode")]
    public string RegAllocVlCode { get; set; }

    [Newtonsoft.Json.JsonProperty("controlType")]
    public string ControlType { get; set; }
}

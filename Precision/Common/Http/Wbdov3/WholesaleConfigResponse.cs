/*
 * Data shapes that Newtonsoft.Json fills from a wholesale configuration payload: a list of
 * entities with per-entity counts, plus totals, the production cycle, the commitment status, and
 * save and approve flags. Most properties are bound by an explicit JsonProperty name.
 * RegAllocVlCode has none, so it binds by its own property name.
 */
using System.Diagnostics.CodeAnalysis;

namespace Precision.Common.Http.Wbdov3;

[ExcludeFromCodeCoverage]
public class WholesaleConfigResponse
{
    [Newtonsoft.Json.JsonProperty("entities")]
    public Entity[] Entities { get; set; }

    /// <summary>
    /// A short holds -32768 to 32767, and a larger JSON number fails deserialization.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("totalVolumeLevelCommitmentCount")]
    public short TotalVolumeLevelCommitmentCount { get; set; }

    [Newtonsoft.Json.JsonProperty("totalCommitmentCount")]
    public short TotalCommitmentCount { get; set; }

    [Newtonsoft.Json.JsonProperty("productionCycle")]
    public long ProductionCycle { get; set; }

    [Newtonsoft.Json.JsonProperty("commitmentStatus")]
    public string CommitmentStatus { get; set; }

    [Newtonsoft.Json.JsonProperty("saveAllowed")]
    public bool SaveAllowed { get; set; }

    [Newtonsoft.Json.JsonProperty("approveAllowed")]
    public bool ApproveAllowed { get; set; }

    public string RegAllocVlCode { get; set; }
}

[ExcludeFromCodeCoverage]
public class Entity
{
    [Newtonsoft.Json.JsonProperty("code")]
    public string Code { get; set; }

    [Newtonsoft.Json.JsonProperty("pepCodes")]
    public string PepCodes { get; set; }

    [Newtonsoft.Json.JsonProperty("description")]
    public string Description { get; set; }

    [Newtonsoft.Json.JsonProperty("recommendationCount")]
    public int RecommendationCount { get; set; }

    [Newtonsoft.Json.JsonProperty("commitmentCount")]
    public int CommitmentCount { get; set; }

    /// <summary>
    /// Bound to the JSON key freeDemandCount, not demandCount. It is stored as a byte, so only
    /// values from 0 to 255 deserialize.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("freeDemandCount")]
    public byte DemandCount { get; set; }

    [Newtonsoft.Json.JsonProperty("retailOrderCount")]
    public int RetailOrderCount { get; set; }
}

/*
 * Serializes as a Slack actions layout block: the fixed type, the element list, and block_id only
 * when it is non-null.
 */
using Newtonsoft.Json;

namespace Precision.Common.Slack.Composition;

/// <summary>
///     https://api.slack.com/reference/block-kit/blocks#actions
/// </summary>
public class ActionsBlock : ILayoutBlock
{
    [JsonProperty("type")] public string Type => "actions";

    [JsonProperty("elements")] public List<IBlockElement> Elements;

    [JsonProperty("block_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? BlockId;
}

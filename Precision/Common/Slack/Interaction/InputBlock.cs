/*
 * Serializes as a Slack input layout block that pairs a label with one input element; label and
 * element are written even when null.
 */
using Newtonsoft.Json;
using Precision.Common.Slack.Composition;

namespace Precision.Common.Slack.Interaction;

/// <summary>
///     https://api.slack.com/reference/block-kit/blocks#input
/// </summary>
public class InputBlock: ILayoutBlock
{
    [JsonProperty("label")] public TextComposition? Label;

    [JsonProperty("element")] public IBlockElement? Element;

    /// <summary>
    /// hint is dropped when null and optional when false, so optional appears only as true.
    /// </summary>
    [JsonProperty("hint", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public TextComposition? Hint;

    [JsonProperty("optional", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool Optional;

    [JsonProperty("type")] public string Type => "input";
}

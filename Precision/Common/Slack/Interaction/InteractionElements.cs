/*
 * Block Kit interactive elements that Newtonsoft serializes straight into Slack's JSON. Each class
 * has a get-only Type that writes its fixed element type. Members marked
 * DefaultValueHandling.Ignore are dropped when null, false or 0, so only the options that were set
 * appear. Members without that setting, such as action_id, are written even when null.
 */
using Newtonsoft.Json;
using Precision.Common.Slack.Composition;

namespace Precision.Common.Slack.Interaction;

public class ButtonElement : IBlockElement
{
    [JsonProperty("type")] public string Type => "button";

    [JsonProperty("text")] public PlainTextComposition? Text;

    [JsonProperty("action_id")] public string? ActionId;

    /// <summary>
    /// url, value, style and confirm are each left out when null, so a button with only text and
    /// action_id set serializes to just type, text and action_id.
    /// </summary>
    [JsonProperty("url", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? Url;
    
    [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? Value;
    
    [JsonProperty("style", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? Style;

    [JsonProperty("confirm", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public ConfirmationDialogComposition? Confirm;
}

public class DatePickerElement : IBlockElement
{
    [JsonProperty("type")] public string Type => "datepicker";

    [JsonProperty("action_id")] public string? ActionId;

    [JsonProperty("placeholder", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public PlainTextComposition? Placeholder;

    [JsonProperty("initial_date", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? InitialDate; // "1990-04-28"

    [JsonProperty("confirm", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public ConfirmationDialogComposition? Confirm;
}

/// <summary>
///     A plain_text only field that allows you to let the user provide multiple inputs as a combo box
/// </summary>
public class OverflowMenuElement : IBlockElement
{
    [JsonProperty("type")] public string Type => "overflow";

    [JsonProperty("action_id")] public string? ActionId;

    /// <summary>
    /// options has no Ignore setting, so a null list is written as "options": null rather than left
    /// out.
    /// </summary>
    [JsonProperty("options")] public List<OptionComposition>? Options;

    [JsonProperty("confirm", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public ConfirmationDialogComposition? Confirm;
}

/// <summary>
///     https://api.slack.com/reference/block-kit/block-elements#input
/// </summary>
public class PlainTextInputElement : IBlockElement
{
    [JsonProperty("type")] public string Type => "plain_text_input";

    [JsonProperty("action_id")] public string? ActionId;

    [JsonProperty("placeholder", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public PlainTextComposition? Placeholder;

    /// <summary>
    /// Zero is omitted from the JSON, so Slack's own maximum applies unless a length is set.
    /// </summary>
    [JsonProperty("max_length", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int MaxLength;

    /// <summary>
    /// As with MaxLength, 0 is the default and is omitted, so only a non-zero minimum reaches
    /// Slack.
    /// </summary>
    [JsonProperty("min_length", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int MinLength;

    /// <summary>
    /// false is omitted, so the field appears only as multiline: true.
    /// </summary>
    [JsonProperty("multiline", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool Multiline;

    [JsonProperty("initial_value", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string? InitialValue;
}

using Newtonsoft.Json;

namespace Precision.Common.Slack.Composition;

/// <summary>
/// Anything written into a message's block JSON.
/// </summary>
public interface ICompositionObject
{
}

/// <summary>
/// A top-level block of a message layout.
/// https://api.slack.com/reference/block-kit/blocks
/// </summary>
public interface ILayoutBlock : ICompositionObject
{
    [JsonProperty("type")] string Type { get; }
}

/// <summary>
/// An interactive element inside a block.
/// </summary>
public interface IBlockElement : ICompositionObject
{
    [JsonProperty("type")] string Type { get; }
}

/// <summary>
/// A text object: markdown unless it is plain text.
/// </summary>
public class TextComposition : ICompositionObject
{
    public TextComposition(string text) => Text = text;

    [JsonProperty("type")] public virtual string Type => "mrkdwn";

    [JsonProperty("text")] public string Text;
}

public class PlainTextComposition : TextComposition
{
    public PlainTextComposition(string text) : base(text) { }

    [JsonProperty("type")] public override string Type => "plain_text";
}

public class ConfirmationDialogComposition : ICompositionObject
{
    [JsonProperty("title")] public PlainTextComposition? Title;

    [JsonProperty("text")] public TextComposition? Text;

    [JsonProperty("confirm")] public PlainTextComposition? Confirm;

    [JsonProperty("deny")] public PlainTextComposition? Deny;
}

public class OptionComposition : ICompositionObject
{
    [JsonProperty("text")] public TextComposition? Text;

    [JsonProperty("value")] public string? Value;
}

/// <summary>
/// Markdown text.
/// </summary>
public class SectionBlock : ILayoutBlock
{
    public SectionBlock(string markdownText) => Text = new TextComposition(markdownText);

    [JsonProperty("type")] public string Type => "section";

    [JsonProperty("text")] public TextComposition Text;
}

public class DividerBlock : ILayoutBlock
{
    [JsonProperty("type")] public string Type => "divider";
}

public class HeaderBlock : ILayoutBlock
{
    public HeaderBlock(string text) => Text = new PlainTextComposition(text);

    [JsonProperty("type")] public string Type => "header";

    [JsonProperty("text")] public PlainTextComposition Text;
}

/// <summary>
/// Text shown whole, as preformatted rich text.
/// </summary>
public class RichTextBlock : ILayoutBlock
{
    public RichTextBlock(string content) =>
        Elements = new object[] { new { type = "rich_text_preformatted", elements = new[] { new { type = "text", text = content } } } };

    [JsonProperty("type")] public string Type => "rich_text";

    [JsonProperty("elements")] public object[] Elements;
}

namespace Precision.Common.Slack;

/// <summary>
/// A Slack Web API client: new messages to a channel, and text attached as a file.
/// </summary>
public interface ISlackHttpClient
{
    ISlackMessageBuilder NewMessage(string channel);

    Task AttachMessageAsFile(string channel, string? thread_ts, string stackTrace);
}

/// <summary>
/// Builds a message of layout blocks and sends it; later sends reply in its thread.
/// </summary>
public interface ISlackMessageBuilder
{
    string? Thread { get; }

    ISlackMessageBuilder AddDivider();

    ISlackMessageBuilder AddHeader(string text);

    ISlackMessageBuilder AddMarkdown(string text);

    ISlackMessageBuilder NewMessage(bool asReply = true);

    ISlackMessageBuilder ToThread(string threadId);

    Task<ISlackMessageBuilder> Send();

    Task<ISlackMessageBuilder> SendFullScreenText(string content);

    Task<ISlackMessageBuilder> SendAsFile(string content, string? fileName = null, string? comment = null);
}

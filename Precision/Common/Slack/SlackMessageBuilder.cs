/*
 * Collects Block Kit layout blocks through chained Add calls, posts them with its client, and
 * keeps the returned ts as Thread. That stored thread drives replies: a later Send after
 * NewMessage(true) posts into the same thread, while NewMessage(false) clears it for a new
 * top-level post. With a cached message, Send first makes sure the shared main post exists and, if
 * no thread is set, replies under it.
 */
using Newtonsoft.Json;
using Precision.Common.Slack.Composition;

namespace Precision.Common.Slack;

public class SlackMessageBuilder: ISlackMessageBuilder
{
    private readonly SlackHttpClient httpClient;
    private readonly SlackCachedMessage? _cachedMessage;
    /// <summary>
    /// Set by ToThread, and overwritten after each post with the ts the client returns, which is
    /// null if the post failed.
    /// </summary>
    public string? Thread { get; private set; }
    string? ISlackMessageBuilder.Thread => Thread;

    /// <summary>
    /// CreateCachedMessage hands this same list to the cached message, so blocks added later show
    /// up there too, until NewMessage swaps in a fresh list.
    /// </summary>
    public List<ILayoutBlock> Layout { get; set; } = new();
    private readonly string channel;


    internal SlackMessageBuilder(SlackHttpClient? client, string channel, SlackCachedMessage? cachedMessage = null)
    {
        httpClient = client;
        this.channel = channel;
        _cachedMessage = cachedMessage;
    }

    public static SlackMessageBuilder CreateWithoutClient(string channel)
    {
        return new SlackMessageBuilder(null, channel);
    }

    public SlackMessageBuilder Add(ILayoutBlock block)
    {
        Layout.Add(block);
        return this;
    }

    public SlackMessageBuilder AddDivider()
    {
        Layout.Add(new DividerBlock());
        return this;
    }

    public SlackMessageBuilder AddHeader(string text)
    {
        Layout.Add(new HeaderBlock(text));
        return this;
    }

    public SlackMessageBuilder AddMarkdown(string text)
    {
        Layout.Add(new SectionBlock(text));
        return this;
    }

    /// <summary>
    /// Use section messages to see how this looks in the slack environment 
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    public async Task<SlackMessageBuilder> SendFullScreenText(string content)
    {
        // Posts one rich text block through Send(layout), bypassing Layout and the cached main
        // post; Thread is still updated from the reply.
        var layout = new List<ILayoutBlock>
        {
            new RichTextBlock(content)
        };
        await Send(layout);
        return this;
    }

    public SlackMessageBuilder ToThread(string? threadId)
    {
        Thread = threadId;
        return this;
    }

    public async Task<SlackMessageBuilder> SendAsFile(string content, string? fileName = null, string? comment = null)
    {
        // A null fileName makes name, title and type all empty, and Title always mirrors the file
        // name; for example, "log.txt" gives FileType "txt".
        var message = new FileAttachment
        {
            Thread = Thread,
            Channel = channel,
            Content = content,
            FileName = fileName ?? string.Empty,
            Title = fileName ?? string.Empty,
            Comment = comment ?? string.Empty,
            FileType = Path.GetExtension(fileName ?? string.Empty).TrimStart('.')
        };

        // The client is null for builders made by CreateWithoutClient, so sending from them throws
        // a NullReferenceException.
        await httpClient.SendFile(message);

        return this;
    }

    /// <summary>
    /// Sends the message to slack the first time - new builder to create a new layout 
    /// </summary>
    /// <returns></returns>
    public async Task<SlackMessageBuilder> Send()
    {
        // The cached main post is created here, or reused while under 20 hours old, and this call
        // throws if the cached layout is empty. A builder with no thread then takes the cached
        // ThreadId, so this layout posts as a reply.
        if (_cachedMessage != null)
        {
            await _cachedMessage.AddOrCreateMainMessage(httpClient);
            if (Thread.IsNullOrEmpty()) ToThread(_cachedMessage.ThreadId);
        }

        return await Send(Layout);
    }

    public async Task<SlackMessageBuilder> Send(List<ILayoutBlock> layout)
    {
        var formData = new
        {
            channel,
            thread_ts = Thread,
            blocks = layout
        };

        var sendMessageJson = JsonConvert.SerializeObject(formData);
        // The thread sent is the one held before the call; afterwards Thread holds the new ts, or
        // null after a failed post, so a following NewMessage(true) throws.
        Thread = await httpClient.SendSlackMessage(sendMessageJson, Thread);
        return this;
    }

    async Task<ISlackMessageBuilder> ISlackMessageBuilder.SendFullScreenText(string content)
    {
        return await SendFullScreenText(content);
    }

    public SlackCachedMessage CreateCachedMessage()
    {
        // The cached message shares this builder's Layout list and channel but starts with no
        // ThreadId, so its first use posts that layout as a new message.
        var cachedMessage = new SlackCachedMessage();
        cachedMessage.Initialize(this, channel);
        return cachedMessage;
    }

    /// <summary>
    /// Clears the layout but keeps the thread when asReply is true, so the next Send posts a reply.
    /// Passing false starts a new top-level message.
    /// </summary>
    public SlackMessageBuilder NewMessage(bool asReply = true)
    {
        // Layout is cleared before the reply check, so the old blocks are gone even when the check
        // throws; for example, NewMessage() on a builder that never sent clears Layout and then
        // throws.
        Layout = new List<ILayoutBlock>();
        if (asReply && Thread == null)
            throw new InvalidOperationException("You must first call send before you can add a reply");
        if (!asReply) Thread = null;


        return this;
    }

    ISlackMessageBuilder ISlackMessageBuilder.AddDivider() => AddDivider();

    ISlackMessageBuilder ISlackMessageBuilder.AddHeader(string text) => AddHeader(text);

    ISlackMessageBuilder ISlackMessageBuilder.AddMarkdown(string text) => AddMarkdown(text);

    ISlackMessageBuilder ISlackMessageBuilder.NewMessage(bool asReply) => NewMessage(asReply);

    async Task<ISlackMessageBuilder> ISlackMessageBuilder.Send()
    {
        //client should always be Set when passed from the client
        return await Send();
    }

    async Task<ISlackMessageBuilder> ISlackMessageBuilder.SendAsFile(string content, string? fileName, string? comment) 
        => await SendAsFile(content, fileName, comment);

    ISlackMessageBuilder ISlackMessageBuilder.ToThread(string threadId) => ToThread(threadId);
}

using Precision.Common.Slack.Composition;

namespace Precision.Common.Slack;

/// <summary>
/// Holds one main message per channel so background jobs can post replies under a single thread
/// instead of starting a new one each run.
/// </summary>
public class SlackCachedMessage
{
    private static readonly SlackCachedMessage _default = new();
    private List<ILayoutBlock> layout = new();
    public string? ThreadId;
    private string? slackChannel;
    private DateTime lastRan = DateTime.Now;

    public static SlackMessageBuilder CreateMessage(string channel)
    {
        return new SlackMessageBuilder(null, channel);
    }

    /// <summary>
    /// The default instance of SlackCachedMessage it must be configured separately, this is mainly for simplicity in background methods 
    /// </summary>
    public static SlackCachedMessage Default => _default;

    public void Initialize(SlackMessageBuilder message, string channel)
    {
        layout = message.Layout;
        slackChannel = channel;
    }

    public async Task AddOrCreateMainMessage(SlackHttpClient? slack)
    {
        // An empty layout is the only sign that Initialize was never called, so a builder with no
        // blocks also fails here.
        if (layout.Count == 0)
            throw new InvalidOperationException("You must call Initialize before calling AddOrCreateMainMessage");

        // A thread started more than 20 hours ago is dropped so the next call posts a fresh main
        // message, which gives roughly one main thread a day.
        if (DateTime.Now.Subtract(lastRan).TotalHours > 20) ThreadId = null;

        if (ThreadId == null)
        {
            var message = slack.NewMessage(slackChannel);


            await message.Send(layout);

            // If the send fails the thread stays null, so the next call tries to post the main
            // message again.
            ThreadId = message.Thread;
            lastRan = DateTime.Now;
        }
    }
}

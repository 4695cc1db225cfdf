/*
 * Lets calls chain on the Task an earlier async builder call returns: each awaits the builder,
 * runs the matching instance method and returns the same builder. NewMessage instead reads Result
 * and blocks until that task finishes.
 */
namespace Precision.Common.Slack;

public static class SlackMessageBuilderExtensions
{
    public static async Task<SlackMessageBuilder> SendAsFile(this Task<SlackMessageBuilder?> builderTask,
        string content, string fileName,
        string? comment = null)
    {
        var builder = await builderTask;
        await builder.SendAsFile(content, fileName, comment);
        return builder;
    }

    public static async Task<SlackMessageBuilder> Send(this Task<SlackMessageBuilder?> builderTask)
    {
        var builder = await builderTask;
        await builder.Send();
        return builder;
    }

    public static async Task<SlackMessageBuilder> SendFullScreenText(this Task<SlackMessageBuilder?> builderTask,
        string content)
    {
        var builder = await builderTask;
        await builder.SendFullScreenText(content);
        return builder;
    }

    public static SlackMessageBuilder NewMessage(this Task<SlackMessageBuilder> builderTask, bool asReply = true)
    {
        // A faulted task surfaces here as an AggregateException rather than as the original
        // exception.
        return builderTask.Result.NewMessage(asReply);
    }
}

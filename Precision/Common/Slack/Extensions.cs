using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Precision.Common.Slack.Composition;

namespace Precision.Common.Slack;

public static class Extensions
{
    public const int STRING_MAX_LENGTH = 2500;
    public const int BLOCK_MAX_LENGTH = 2900;
    public const string DefaultUrl = "https://slack.com/api/";

    public static IHttpClientBuilder AddSlackHttpClient(this IServiceCollection services,
        IConfiguration config, SlackMessageBuilder? defaultMessage = null)
    {
        services.AddHttpClient();

        services.Configure<SlackOptions>(config.GetSection(SlackOptions.ConfigName));

        // Registered as a singleton so every client built by the container shares the same cached
        // main thread.
        if (defaultMessage != null)
            services.AddSingleton(defaultMessage.CreateCachedMessage());


        // The interface and the concrete type are registered separately, each with the same bearer
        // token and base address, so either can be injected.
        services.AddHttpClient<ISlackHttpClient, SlackHttpClient>((svcs, http) =>
        {
            var opts = svcs.GetService<IOptionsMonitor<SlackOptions>>();
            // The token is read once, when the client is created, so a token changed later only
            // applies to clients created afterwards.
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + opts.CurrentValue.Token);
            http.BaseAddress = new Uri(opts.CurrentValue.Url ?? DefaultUrl);
        });

        return services.AddHttpClient<SlackHttpClient>((svcs, http) =>
        {
            var opts = svcs.GetService<IOptionsMonitor<SlackOptions>>();
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + opts.CurrentValue.Token);
            http.BaseAddress = new Uri(opts.CurrentValue.Url ?? DefaultUrl);
        });
    }

    /// <summary>
    /// Builds a client outside dependency injection with no logger and no cached message. Errors in
    /// sends are then swallowed without being logged, because every log call checks for null first.
    /// </summary>
    public static SlackHttpClient CreateSlackClient(string slackToken)
    {
        return new SlackHttpClient(new HttpClient
            {
                DefaultRequestHeaders = { { "Authorization", "Bearer " + slackToken } },
                BaseAddress = new Uri(DefaultUrl)
            },
#pragma warning disable CS8625
            null
#pragma warning restore CS8625
        );
    }

    /// <summary>
    /// Use this to send a message to the specified Channel. You can also directly pass this this message to replies 
    /// </summary>
    /// <param name="channel"> use channel name or the id (which is better) use a large ID from a link in slack to send a message to a user directly</param>
    /// <returns>The unique ID of this thread - messages picked up by the bot</returns>
    [Obsolete("Use NewMessage instead", true)]
    public static Task<string> SendMessage(this SlackHttpClient client, string channel,
        params SectionBlock[] messageElements)
    {
        return client.Send(channel, null, messageElements);
    }

    /// <summary>
    /// Use this to send a message to the specified Channel.
    /// </summary>
    /// <param name="channel"> use channel name or the id (which is better) use a large ID from a link in slack to send a message to a user directly</param>
    /// <returns>The unique ID of this thread - messages picked up by the bot</returns>
    [Obsolete("Use NewMessage instead", true)]
    public static Task<string> SendMessage(this SlackHttpClient client, string channel,
        params string[] markdownText)
    {
#pragma warning disable CS0618
        return client.SendMessageToThread(channel, null, markdownText);
#pragma warning restore CS0618
    }

    /// <summary>
    /// Sends a reply to the specified thread - never use this as a reply to a reply
    /// </summary>
    /// <param name="channel">use channel name or the id (which is better) use a large ID from a link in slack to send a message to a user directly</param>
    /// <param name="threadTs">The unique ThreadId</param>
    /// <param name="markdownText"></param>
    /// <returns></returns>
    [Obsolete("Use NewMessage instead")]
    public static Task<string> SendMessageToThread(this SlackHttpClient client, string channel,
        string threadTs, params string[] markdownText)
    {
#pragma warning disable CS0618
        return client.Send(channel, threadTs,
            markdownText.Where(x => x.Length > 0).Select(x => CreateSectionBlockFromText(x)).ToArray());
#pragma warning restore CS0618
    }

    /// <summary>
    /// Sends a reply to the specified thread - never use this as a reply to a reply
    /// </summary>
    /// <param name="channel">use channel name or the id (which is better) use a large ID from a link in slack to send a message to a user directly</param>
    /// <param name="threadTs">The unique ThreadId</param>
    /// <param name="markdownText"></param>
    /// <returns></returns>
    [Obsolete("Use NewMessage instead", true)]
    public static Task<string> SendMessageToThread(this SlackHttpClient client, string channel,
        string threadTs, params SectionBlock[] messageElements)
    {
#pragma warning disable CS0618
        return client.Send(channel, threadTs, messageElements);
#pragma warning restore CS0618
    }


    /// <summary>
    ///     Sends a Section formatted message - this message does not support headings but does support
    ///     Mark Down blocks.
    ///     https://api.slack.com/messaging/composing/layouts#adding-rich-content-blocks-within-a-section-block
    /// </summary>
    /// <param name="threadTs">The unique ThreadId - if you want to reply to a reply directly pass the message.ConversationId to this </param>
    /// <returns>The unique ID of this thread - messages picked up by the bot</returns>
    [Obsolete("Use NewMessage instead", true)]
    private static async Task<string> Send(this SlackHttpClient client, string channel, string? threadTs,
        params SectionBlock[] messageElements)
    {
        throw new NotImplementedException("Obsolete");
    }


    /// <summary>
    /// Text over 2500 characters is cut to its first 2500 and marked as truncated, keeping a
    /// section below the 2900 block limit.
    /// </summary>
    internal static SectionBlock CreateSectionBlockFromText(string markdownText)
    {
        if (markdownText.Length > STRING_MAX_LENGTH)
            markdownText = markdownText[..STRING_MAX_LENGTH] + "\n\n....Message Truncated....";
        return new SectionBlock(markdownText);
    }

    /// <summary>
    /// Slits message sections into one or more messages to queue up 
    /// </summary>
    /// <param name="messages"></param>
    /// <returns></returns>
    internal static IEnumerable<List<ILayoutBlock>> SegmentMessages(this SectionBlock[] messages)
    {
        //Get Sets of Messages under  BLOCK_MAX_LENGTH
        var groups = CreateGroupBySize(messages.Select(x => GetMessageSize(x)).ToArray()).ToArray();

        foreach (var group in groups)
            if (group[1] > 0)
                yield return messages.Skip(group[0]).Take(group[1]).ToList<ILayoutBlock>();
    }

    //split up so you don't exceed block size but don't split messages
    internal static IEnumerable<int[]> CreateGroupBySize(int[] sizes)
    {
        var split = 0;
        for (var i = 0; i < sizes.Length; i++)
            if (sizes.Skip(split).Take((i + 1) - split).Sum() > BLOCK_MAX_LENGTH)
            {
                yield return new[] { split, i - split };
                split = i;
                // A single section larger than the limit is stepped past, so it lands in no group
                // and is never sent.
                if (sizes[i] > BLOCK_MAX_LENGTH)
                    split++;
            }

        yield return new[] { split, sizes.Length - split };
    }

    /// <summary>
    /// The size is the length of the serialized JSON, so it includes property names and quoting,
    /// not only the visible text.
    /// </summary>
    internal static int GetMessageSize(SectionBlock message)
    {
        return JsonConvert.SerializeObject(message).Length;
    }
}

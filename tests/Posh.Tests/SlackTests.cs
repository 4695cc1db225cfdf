using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Posh.Notifications.Utilities;
using Precision.Common.Slack;
using Precision.Common.Slack.Interaction;
using SlackStandIn;
using Xunit;

namespace Posh.Tests;

public sealed class SlackTests : IDisposable
{
    /// <summary>
    /// Created with the one channel it accepts, so a message to any other channel is refused, as
    /// the second test relies on.
    /// </summary>
    readonly SlackStandInServer slack = new("#posh");
    readonly ServiceProvider services;

    public SlackTests()
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Slack:Url"] = slack.BaseUrl,
            ["Slack:Token"] = "test-token",
        }).Build();
        var collection = new ServiceCollection();
        collection.AddSlackHttpClient(config);
        services = collection.BuildServiceProvider();
    }

    public void Dispose()
    {
        services.Dispose();
        slack.Dispose();
    }

    [Fact]
    public async Task An_error_report_reaches_the_channel_with_its_blocks_and_the_details_as_a_file()
    {
        // As NotificationDialogViewModel.SendMessageToSlack builds it.
        var message = services.GetRequiredService<SlackHttpClient>().NewMessage("#posh")
            .AddMarkdown("`PI` Compile failed")
            .AddDivider()
            .AddMarkdown("SentBy: `analyst`");
        await message.Send();
        // Send comes first because it sets message.Thread, and the uploaded file is shared into
        // that thread.
        await message.SendAsFile("More Info and log", "More_Details");

        // Only one chat message is recorded, because the details go out as an uploaded file and
        // not as a second message.
        var sent = Assert.Single(slack.Messages);
        Assert.Equal("#posh", (string)sent["channel"]);
        Assert.Equal(new[] { "section", "divider", "section" }, sent["blocks"].Select(b => (string)b["type"]));
        Assert.Equal("`PI` Compile failed", (string)sent["blocks"][0]["text"]["text"]);
        Assert.Equal("mrkdwn", (string)sent["blocks"][0]["text"]["type"]);
        Assert.NotNull(message.Thread);

        var file = Assert.Single(slack.CompletedFiles);
        Assert.Contains("More Info and log", Encoding.UTF8.GetString(slack.Uploads[file]));
        // The upload is shared to the message's channel and thread.
        Assert.Equal(("#posh", message.Thread), ((string)slack.Completions[0]["channel_id"], (string)slack.Completions[0]["thread_ts"]));

        // A stack trace attached without a file name is uploaded too.
        await ((ISlackHttpClient)services.GetRequiredService<SlackHttpClient>()).AttachMessageAsFile("#posh", message.Thread, "at Compile()");
        // The second upload counts as a second completed file, even though it was given no file
        // name.
        Assert.Equal(2, slack.CompletedFiles.Count);
    }

    [Fact]
    public async Task A_reply_carries_the_thread_and_a_refused_message_gives_no_thread()
    {
        var client = services.GetRequiredService<ISlackHttpClient>();
        var message = client.NewMessage("#posh").AddHeader("Run");
        await message.Send();
        var thread = message.Thread;
        await message.NewMessage().AddMarkdown("reply").Send();

        Assert.Equal("header", (string)slack.Messages[0]["blocks"][0]["type"]);
        // The first message opens the thread, so it carries no thread_ts. The reply made through
        // message.NewMessage carries the first message's Thread.
        Assert.Null((string)slack.Messages[0]["thread_ts"]);
        Assert.Equal(thread, (string)slack.Messages[1]["thread_ts"]);

        // A refused send still returns the message but leaves Thread null, and asking that message
        // for a reply throws.
        var refused = await client.NewMessage("#nowhere").AddMarkdown("lost").Send();
        Assert.Null(refused.Thread);
        Assert.Throws<InvalidOperationException>(() => refused.NewMessage());

        // An input with no length set leaves the maximum to Slack.
        await services.GetRequiredService<SlackHttpClient>().NewMessage("#posh").Add(new InputBlock { Element = new PlainTextInputElement { ActionId = "note" } }).Send();
        // The element sets no length, so max_length is absent from the serialized block and the
        // lookup gives null.
        Assert.Null(slack.Messages[^1]["blocks"][0]["element"]["max_length"]);
    }

    [Fact]
    public async Task The_log_snippet_is_the_last_lines_each_on_its_own_line()
    {
        var log = Path.GetTempFileName();
        File.WriteAllLines(log, Enumerable.Range(1, 50).Select(i => $"log line {i} für Müller"));

        // Asks for the last 3 of 50 lines. They come back in file order, each ending with a
        // newline, so splitting on newline leaves an empty last entry. The non-ASCII text shows
        // that multi-byte UTF-8 characters survive being read from the end of the file.
        var text = await ReverseFileReader.ReadTextAsync(log, 3);
        File.Delete(log);

        Assert.Equal(new[] { "log line 48 für Müller", "log line 49 für Müller", "log line 50 für Müller", "" }, text.Split('\n'));
    }
}

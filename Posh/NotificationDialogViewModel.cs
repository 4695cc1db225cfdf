/*
 * Backs the notification dialog and posts the shown notification to a Slack channel.
 * SendMessageToSlack reads the end of the newest log file and turns the content groups into
 * markdown. It sends a message with the header, sender, title, content and messages, then attaches
 * the more-info text and the log tail as a file. SlackText is the button label: it changes to
 * "Sending" at the start and to "Sent" on success. On failure the error is logged, a message box
 * is shown, and the label stays "Sending".
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Posh.Data;
using Precision.Common.Data;
using Posh.Notifications;
using Posh.Notifications.Utilities;
using Posh.Pi;
using Precision.Common;
using Precision.Common.Slack;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Posh;


public partial class NotificationDialogViewModel : ObservableObject
{
    private readonly SlackHttpClient _slackHttpClient;

    /// <summary>
    /// Context must be set before Title is read, because Title reads straight through it.
    /// </summary>
    [ObservableProperty] private INotification context;

    public string Title => Context.Title;

    [ObservableProperty] private string slackText = "Send to Slack";

    public NotificationDialogViewModel(SlackHttpClient slackHttpClient)
    {
        _slackHttpClient = slackHttpClient;
    }

    [RelayCommand]
    public async Task SendMessageToSlack()
    {
        IDealerVehicle dealerVehicle = null;

        SlackText = "Sending";

        try
        {
            // Reads text from the end of the newest matching log file, passing 30 as the limit;
            // the path is null when no log file matches.
            var logText = await ReverseFileReader.ReadTextAsync(GetLastLogFilePath(), 30);
            var content = "";
            // Each group becomes a bold key followed by its tab-indented values, e.g. key "ABC123"
            // with "x","y" gives "*ABC123*\n\tx\n\ty\n". An empty key emits only the values, with no
            // heading.
            foreach (var pair in Context.Content)
            {
                if (pair.Key.IsNotNullOrEmpty())
                    content += "*"+pair.Key + "*\n\t";
                content += pair.Value.StringJoin("\n\t") + "\n";
            }

            var firstMessage = _slackHttpClient.NewMessage("#posh")
                                               .AddMarkdown("`PI` " + Context.Header)
                                               .AddDivider()
                                               .AddMarkdown("SentBy: `" + AppSettings.Default.UsersName + "`");

            var message = firstMessage.AddMarkdown($"{dealerVehicle?.DealerName}({dealerVehicle?.DealerCode}) {dealerVehicle?.VehicleKey}")
                                      .AddMarkdown(Context.Title+"\n"+content);
            if (Context.Messages.Any())
                message.AddDivider()
                         .AddMarkdown(Context.Messages.StringJoin("\n"));
            // The attachment is sent only after the main message succeeds, and an exception in
            // either step skips setting "Sent".
            await message.Send();

            var moreInfo = 
$@"
=======================  More Info    =======================
{Context.MoreInfo}
=============================================================

=======================  Log Snipit    ======================
{logText}
";
            await message.SendAsFile(moreInfo, "More_Details");
            SlackText = "Sent";
        }
        catch (Exception e)
        {
            Log.Error("Failed to send message to slack\r\n{ErrorMessages}", e.GetErrorMessages());
            MessageBox.Show("Well that sucks. I couldn't send this to slack");
        }


    }

    /// <summary>
    /// Builds a pattern from the configured log path with a wildcard before the extension, so
    /// log.txt gives log*.txt. It picks the first file after sorting names in descending order,
    /// which is the newest only if the suffix sorts by date. Returns null when nothing matches.
    /// </summary>
    private static string GetLastLogFilePath()
    {
        var directory = Path.GetDirectoryName(AppSettings.LogFilePath);
        var searchPattern = Path.GetFileNameWithoutExtension(AppSettings.LogFilePath) + "*" + Path.GetExtension(AppSettings.LogFilePath);
        return Directory.GetFiles(directory, searchPattern, SearchOption.TopDirectoryOnly)
                        .OrderByDescending(x => x)
                        .FirstOrDefault();
    }

}

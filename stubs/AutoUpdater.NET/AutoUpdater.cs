// Stand-in for AutoUpdater.NET, which is not served here: the members the app's
// AutoUpdaterUtilities uses. Start downloads the update file, lets ParseUpdateInfoEvent read
// it, and when its version differs from the running app's file version opens the update's
// download address: at once when the update is mandatory, else when the user agrees.
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

namespace AutoUpdaterDotNET;

public delegate void ParseUpdateInfoHandler(ParseUpdateInfoEventArgs args);

public static class AutoUpdater
{
    private static readonly HttpClient http = new();

    public static bool ShowSkipButton { get; set; } = true;
    public static bool ReportErrors { get; set; }
    public static bool TopMost { get; set; }
    public static bool Mandatory { get; set; }
    public static JsonFilePersistenceProvider PersistenceProvider { get; set; }

    public static event ParseUpdateInfoHandler ParseUpdateInfoEvent;

    public static void Start(string appCast)
    {
        _ = Task.Run(async () =>
        {
            try
            {
                var args = new ParseUpdateInfoEventArgs(await http.GetStringAsync(appCast));
                ParseUpdateInfoEvent?.Invoke(args);
                var info = args.UpdateInfo;
                var installed = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly()!.Location).FileVersion;
                if (info?.DownloadURL == null || info.CurrentVersion == installed)
                    return;
                var mandatory = Mandatory || info.Mandatory?.Value == true;
                if (mandatory || Application.Current.Dispatcher.Invoke(() => MessageBox.Show(
                        $"Version {info.CurrentVersion} is available. Download it now?", "Update",
                        MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.Yes,
                        TopMost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None) == MessageBoxResult.Yes))
                    Process.Start(new ProcessStartInfo(info.DownloadURL) { UseShellExecute = true })?.Dispose();
            }
            catch (Exception ex) when (!ReportErrors)
            {
                Trace.WriteLine(ex.Message);
            }
        });
    }
}

public class ParseUpdateInfoEventArgs(string remoteData) : EventArgs
{
    public string RemoteData { get; } = remoteData;
    public UpdateInfoEventArgs UpdateInfo { get; set; }
}

/// <summary>
/// The update file: &lt;item&gt;&lt;version/&gt;&lt;url/&gt;&lt;mandatory/&gt;&lt;/item&gt;.
/// </summary>
[XmlRoot("item")]
public class UpdateInfoEventArgs : EventArgs
{
    [XmlElement("version")]
    public string CurrentVersion { get; set; }

    [XmlElement("url")]
    public string DownloadURL { get; set; }

    [XmlElement("mandatory")]
    public Mandatory Mandatory { get; set; }
}

public class Mandatory
{
    [XmlText]
    public bool Value { get; set; }
}

/// <summary>
/// Where the updater keeps its state between runs.
/// </summary>
public class JsonFilePersistenceProvider(string fileName)
{
    public string FileName { get; } = fileName;
}

/*
 * Configures the auto-updater and schedules checks on a dispatcher timer: the first check runs
 * five seconds after start, and later checks run every ten minutes. UpdateHandler parses the
 * remote update XML itself in the parse event and decides whether an update is forced. A
 * CheckForUpdates message sent through the strong-reference messenger triggers a forced check and
 * is answered with true. Errors while starting a check are swallowed, and errors while parsing are
 * only logged.
 */
using AutoUpdaterDotNET;
using CommunityToolkit.Mvvm.Messaging;
using Posh.Pi;
using Serilog;
using Serilog.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;


namespace Precision;

internal static class AutoUpdaterUtilities
{
    public static void StartAutoUpdater()
    {
        var update = new UpdateHandler();
        AutoUpdater.ShowSkipButton = false;
        AutoUpdater.ReportErrors = false;
        AutoUpdater.TopMost = true;
        AutoUpdater.ParseUpdateInfoEvent += update.AutoUpdaterOnCheckForUpdateEvent;
        AutoUpdater.PersistenceProvider = new JsonFilePersistenceProvider(Path.Combine(AppSettings.MyApplicationData, "update.json"));
        
        var timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(5)
        };
        timer.Tick += (_, _) =>
        {
            // The first tick resets the interval, so every later check waits ten minutes.
            timer.Interval = TimeSpan.FromMinutes(10);
            update.CheckForUpdates(false);
        };
        timer.Start();
    }

    private class UpdateHandler
    {
        private readonly ILogger log = Log.ForContext(Constants.SourceContextPropertyName, "AutoUpdater");
        private const string UpdateUrl = "https://updates.example/apps/installers/pi-current-version.xml";
        public UpdateHandler()
        {
            // The strong-reference messenger holds this handler, so requests keep being answered
            // for as long as it stays registered.
            StrongReferenceMessenger.Default.Register<CheckForUpdates>(this, (_, m) =>
                                                                     {
                                                                         m.Reply(CheckForUpdates(true));
                                                                     });
        }

        public bool CheckForUpdates(bool force)
        {
            try
            {
                // Mandatory also serves as the force flag that the parse event reads back.
                AutoUpdater.Mandatory = force;
                log.Information("Checking for application updates");

                AutoUpdater.Start(UpdateUrl);
            }
            catch (Exception)
            {
                //Just leave it alone. Don't need to get idea every 10 minutes there is no internet
            }
            // Replies true whether or not the check started.
            return true;
        }

        internal void AutoUpdaterOnCheckForUpdateEvent(ParseUpdateInfoEventArgs args)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(UpdateInfoEventArgs));
                // XmlResolver is null, so external entities in the remote document are not
                // resolved.
                var xmlTextReader = new XmlTextReader(new StringReader(args.RemoteData)) { XmlResolver = null };
                args.UpdateInfo = (UpdateInfoEventArgs)xmlSerializer.Deserialize(xmlTextReader);


                if (AutoUpdater.Mandatory)
                {
                    args.UpdateInfo.Mandatory = new Mandatory { Value = true };
                }
                else
                {
                    SkipUpdateBasedOnAppSettings(args.UpdateInfo);
                }
            }
            catch (Exception e)
            {
                log.Information(e, "Error checking for application updates");
            }
        }

        private static void SkipUpdateBasedOnAppSettings(UpdateInfoEventArgs info)
        {
            var appVer = GetAppVersion();
            var remoteVer = new Version(info.CurrentVersion);
            if (appVer.FileVersion != info.CurrentVersion)
            {
                if (appVer.FileMajorPart != remoteVer.Major)
                {
                    info.Mandatory = new Mandatory { Value = true };
                    return;
                }

                if (appVer.FileMajorPart == remoteVer.Major &&
                    appVer.FileMinorPart == remoteVer.Minor &&
                    appVer.FileBuildPart != remoteVer.Build)
                {
                    info.CurrentVersion = appVer.FileVersion;
                }
            }
        }


        public static FileVersionInfo GetAppVersion() => 
            FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly()
                                                   .Location);

    }



}

/*
 * Starts the WPF application. The constructor sets up a rolling file logger, starts the
 * auto-updater and shows a splash screen on its own STA thread. OnStartup then builds the
 * dependency injection host and migrates the local database. The splash thread is kept in static
 * fields so CloseSplashScreen can be called from the startup failure paths. If building services
 * or preparing the database throws, the splash is closed, the error is logged and flushed, a
 * dialog is shown and the process exits with code 1.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using ValteFen.Compiler;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Precision.Common.Slack;
using Serilog;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Precision;
using Precision.Common;
using Precision.Common.Data;
using Posh.Notifications;
using Precision.Common.HttpClients;
using Precision.Vin.Compiler;

namespace Posh.Pi;

/// <summary>
///    Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
   private static SplashScreen? _splashScreen;
   private static Thread? _splashScreenThread;

   /// <summary>
   /// Does nothing once the splash has been closed, because the field is cleared. Shutting down the
   /// splash thread's dispatcher makes its Dispatcher.Run call return, so Join can wait for the
   /// thread to end.
   /// </summary>
   public static void CloseSplashScreen()
   {
      if (_splashScreen is not null)
      {
         Log.Information("Closing splash screen");
         _splashScreen.Close(TimeSpan.FromSeconds(1));
         _splashScreen = null;
         Dispatcher? dispatcher = Dispatcher.FromThread(_splashScreenThread);
         dispatcher?.InvokeShutdown();
         Log.Information("Waiting for thread to finish");
         _splashScreenThread.Join();
         _splashScreenThread = null;
      }
   }
   
   private static void AddConfigureOverrides(IConfigurationBuilder builder)
   {
      // Supplies the database connection string and the dealer files directory as in-memory host
      // configuration, which ConfigureServices reads through hostContext.Configuration.
      var overrides = new Dictionary<string, string?>
                      {
                         ["ConnectionStrings:DefaultConnection"] = "Data Source=127.0.0.1,3413;Initial Catalog=Precision_App_Config;User ID=posh;Password=<password>;TrustServerCertificate=true;",
                         ["ValteFenDirectory"] = AppSettings.DealerFilesDirectory,
                      };
      builder.AddInMemoryCollection(overrides!);
   }

   public static IServiceProvider? ServiceProvider { get; private set; }

   private static IHostBuilder CreateHostBuilder()
   {
      return Host.CreateDefaultBuilder()
                 .ConfigureHostConfiguration(AddConfigureOverrides)
                 .ConfigureServices(ConfigureServices);
   }

   public App()
   {
      // Logs go to a file that rolls daily or at 20,000,000 bytes, keeping at most 5 files and
      // none older than one day.
      Log.Logger = new LoggerConfiguration()
                  .MinimumLevel.Information()
                  .Enrich.FromLogContext()
                  .WriteTo.File(AppSettings.LogFilePath,
                                outputTemplate: "[{Timestamp:HH:mm:ss.fff} {Level:u3}] <{SourceContext:l}> {Message:lj} {Properties}{NewLine}{Exception}",
                                fileSizeLimitBytes: 20_000_000,
                                rollingInterval: RollingInterval.Day,
                                rollOnFileSizeLimit: true,
                                retainedFileCountLimit: 5,
                                encoding: Encoding.ASCII,
                                retainedFileTimeLimit: TimeSpan.FromDays(1))
                  .CreateLogger();

      Log.Information("--------------------");
      Log.Information("Starting application");
      Log.Information("--------------------");

      InitializeComponent();
      AutoUpdaterUtilities.StartAutoUpdater();
      ShowSplashScreenInSeparateThread();
   }

   protected override void OnExit(ExitEventArgs e)
   {
      Log.Information("--------------------");
      Log.Information($"Closing application with exit code:{e.ApplicationExitCode}");
      Log.Information("--------------------");
      Log.CloseAndFlush();
      
      base.OnExit(e);
   }

   private void ShowSplashScreenInSeparateThread()
   {
      _ = Task.Run(() =>
      {
         _splashScreenThread = new Thread(() =>
         {
            _splashScreen = new SplashScreen("logo.png");
            // The splash is shown topmost and does not close on its own, so it stays until
            // CloseSplashScreen is called.
            _splashScreen.Show(false, true);
            Dispatcher.Run();
         });
         // WPF windows need an STA thread with its own message loop, and Dispatcher.Run pumps that
         // loop until the dispatcher is shut down.
         _splashScreenThread.SetApartmentState(ApartmentState.STA);
         _splashScreenThread.Start();
      });
   }

   protected override void OnStartup(StartupEventArgs e)
   {
      base.OnStartup(e);
      this.SetupAppExceptionHandling();
      try
      {
         ServiceProvider = CreateHostBuilder().Build().Services;
         
         AppSettings.EnsureDirectoriesExist();
         DemoDb.CreateLocalDb();
      }
      catch (Exception exception)
      {
         CloseSplashScreen();
         
         Log.Error(exception, "OnStartup Failed");
         // Flushing here matters because Environment.Exit ends the process without going through
         // OnExit, where the log is otherwise closed.
         Log.CloseAndFlush();
         
         exception.ShowNotificationDialog("App Startup Failed");
         Environment.Exit(1);
      }
   }

   private static void ConfigureServices(HostBuilderContext hostContext, IServiceCollection services)
   {
      var configuration = hostContext.Configuration;
      string? poshDirectory = configuration.GetValue<string>("PoshDirectory");
      
      // Windows, dialogs and their view model are transient, so each resolve gives a new instance.
      // The compilers registered as singletons are shared for the provider's lifetime.
      services.AddOptions()
              .AddLogging()
              .AddValteFenCompiler(configuration)
              .AddTransient<MainWindow>()
              .AddTransient<NotificationDialog>()
              .AddTransient<MoreInfoDialog>()
              .AddTransient<NotificationDialogViewModel>()
              .AddSingleton<SalesVinCompiler>()
              .AddScoped<MainWindowViewModel>()
              .AddScoped<SalesValteFenCompiler>()
              .AddScoped<WbdoDownloader>()
              .AddScoped<RemoteDb>()
              .AddSingleton<VinDetailCompiler>();
      
      services.AddDatabaseConfig(hostContext.Configuration)
              .AddSlackHttpClient(configuration)
              .AddWbdoHttpClient();
   }
}

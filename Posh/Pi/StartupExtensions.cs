/*
 * Startup helpers for the WPF app: a database registration hook that returns the collection
 * unchanged, and global exception handling. SetupAppExceptionHandling subscribes four handlers.
 * Each one passes the exception through ShouldIgnoreThisExceptions and, unless it is skipped, logs
 * it and shows a notification dialog labelled with its source.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Posh.Notifications;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Posh.Pi;

internal static class StartupExtensions
{
	/// <summary>
	/// The databases need nothing more here: the remote one's options come with
	/// AddValteFenCompiler (ConnectionStrings:DefaultConnection) and the local one is opened from
	/// DemoDb's own options.
	/// </summary>
	public static IServiceCollection AddDatabaseConfig(this IServiceCollection services, IConfiguration configuration)
	{
		// Returns the same collection so registration calls can chain.
		return services;
	}

	public static void SetupAppExceptionHandling(this Application application)
	{
		// AppDomain exceptions cannot be marked handled, so the process still ends after this
		// runs; false selects the App Crash prefix.
		AppDomain.CurrentDomain.UnhandledException += (object sender, UnhandledExceptionEventArgs args) =>
		{
			if (args.ExceptionObject is Exception ex)
			{
				if (ShouldIgnoreThisExceptions(ex))
				{
					// Do not process this exception.
					return;
				}

				ShowNotificationDialog(ex, "AppDomain.CurrentDomain.UnhandledException", false);
			}
		};

		// Fires when a faulted task's exception was never observed; args.Exception is the wrapping
		// AggregateException.
		TaskScheduler.UnobservedTaskException += (object? sender, UnobservedTaskExceptionEventArgs args) =>
		{
			if (ShouldIgnoreThisExceptions(args.Exception))
			{
				// Do not process this exception.
				return;
			}

			ShowNotificationDialog(args.Exception, "TaskScheduler.UnobservedTaskException", false);
		};

		application.Dispatcher.UnhandledException += (object sender, DispatcherUnhandledExceptionEventArgs args) =>
		{
			// Skips exceptions an earlier handler already handled. Setting Handled before the
			// ignore check keeps even ignored exceptions from ending the app.
			if (args.Handled == true)
				return;

			args.Handled = true;
			if (ShouldIgnoreThisExceptions(args.Exception))
			{
				// Do not process this exception.
				return;
			}

			ShowNotificationDialog(args.Exception, "Dispatcher.UnhandledException", true);

		};
		// Same steps for the Application-level dispatcher event, under the same label. Whichever
		// handler runs first marks the exception handled, so the other returns at once.
		application.DispatcherUnhandledException += (object sender, DispatcherUnhandledExceptionEventArgs args) =>
		{
			if (args.Handled == true)
				return;

			args.Handled = true;
			if (ShouldIgnoreThisExceptions(args.Exception))
			{
				// Do not process this exception.
				return;
			}

			ShowNotificationDialog(args.Exception, "Dispatcher.UnhandledException", true);

		};
	}

	private static bool ShouldIgnoreThisExceptions(Exception ex)
	{
		// A null exception counts as ignorable, so no dialog is shown for it.
		if (ex == null)
			return true;

		// A stack trace mentioning SetVerticalOffset is logged as a warning and dropped; a null
		// trace counts as no match.
		if (ex.StackTrace?.Contains("SetVerticalOffset") == true)
		{
			Log.Warning($"Failed to scroll row into view");
			return true;
		}
		return false;
	}

	private static void ShowNotificationDialog(Exception e, string unhandledExceptionType, bool promptUserForShutdown)
	{
		Log.Error(e, "Exception");
		// Dispatcher sources get Unexpected Error and the other two get App Crash, e.g. "App
		// Crash: TaskScheduler.UnobservedTaskException".
		var messageBoxText = promptUserForShutdown ? "Unexpected Error: " : "App Crash: ";
		DialogExtensions.ShowNotificationDialog(e, messageBoxText + unhandledExceptionType);
	}
}

/*
 * Shows notifications on the UI thread. The INotification overload moves onto the dispatcher when
 * called from another thread. It then resolves the dialog and its view model from the service
 * provider, binds the notification, and shows the dialog modally over the main window. If that
 * fails, it falls back to a plain message box built from the header, the messages and all content
 * values. The exception overload unwraps aggregates and wraps ordinary exceptions, and
 * ShowNotificationOnFailure applies it to a faulted task.
 */
using Microsoft.Extensions.DependencyInjection;
using Posh.Notifications;
using Posh.Pi;
using Precision.Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Posh.Notifications;

public static class DialogExtensions
{
    public static void ShowNotificationDialog(this INotification content)
    {
        if (Application.Current.Dispatcher.CheckAccess())
        {
            try
            {
                var notificationDialog = App.ServiceProvider.GetRequiredService<NotificationDialog>();
                var notificationDialogVm = App.ServiceProvider.GetRequiredService<NotificationDialogViewModel>();
                notificationDialogVm.Context = content;
                notificationDialog.DataContext = notificationDialogVm;

                notificationDialog.Owner = Application.Current.MainWindow;
                notificationDialog.ShowDialog();
            }
            catch (Exception)
            {
                //If the app is getting back fault constructing the window... Don't blow up trying to let them know
                var message = content.Header;
                if (content.Messages.Any())
                    message += "\r\n" + content.Messages.StringJoin("\r\n");
                if (content.Content.Any())
                    message += "\r\n" + content.Content.SelectMany(x=>x.Value).StringJoin("\r\n");

                MessageBox.Show(message, content.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        else
        {
            // Invoke is synchronous, so the calling thread waits until the dialog has been closed.
            Application.Current.Dispatcher.Invoke(() => ShowNotificationDialog(content));
        }
    }

    public static void ShowNotificationDialog(this Exception e, string header = null)
    {
        // Flatten collapses nested aggregates; only the first inner exception is shown and any
        // others are dropped.
        if (e is AggregateException aggregate)
            e = aggregate.Flatten().InnerException;

        if (e is PoshException poshException)
            ShowNotificationDialog(poshException);
        else
            ShowNotificationDialog(new ExceptionNotification(e, header));
    }


    /// <summary>
    /// The continuation runs on every completion, but only a faulted task shows a dialog; the
    /// returned task does not carry the original fault.
    /// </summary>
    public static Task ShowNotificationOnFailure(this Task task, string header) => task.ContinueWith(t =>
                                                            {
                                                                if (t.Exception is { } exception)
                                                                {
                                                                    exception.ShowNotificationDialog(header);
                                                                }
                                                            });
}

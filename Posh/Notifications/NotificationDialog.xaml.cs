/*
 * Code-behind of the modal notification dialog. It takes the active window as its owner, binds its
 * caption to the notification header, and opens the more-info window from the toggle, passing its
 * own DataContext so both windows show the same notification.
 */
using Posh.Data;
using Posh.Pi;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;


namespace Posh.Notifications;

/// <summary>
/// Interaction logic for NotificationDialog.xaml
/// </summary>
public partial class NotificationDialog : RadWindow, WP.IPosition
{
    public NotificationDialog()
    {
        InitializeComponent();
        Owner = Application.Current?.Windows.OfType<Window>()
                           .FirstOrDefault(x => x.IsActive);
        this.RegisterPosition(WP.CenterParent);
        // The caption follows the notification's Header, one way.
        Caption.SetBinding(CaptionProperty, new Binding("Context.Header") { Mode = BindingMode.OneWay });
        toggle.Click += (_, _) => ShowMoreInfoDialog();
    }

    [SuppressMessage("Critical Code Smell", "S3877:Exceptions should not be thrown from unexpected methods", Justification = "<Pending>")]
    public void ShowMoreInfoDialog()
    {
        // If there is no main window, dialog is null and an exception is thrown instead of a
        // window being shown.
        var dialog = Application.Current.MainWindow?.GetRequiredService<MoreInfoDialog>();
        if (dialog != null)
        {
            dialog.Owner = this;
            dialog.DataContext = DataContext;
        }
        else
            throw new Exception(nameof(dialog) + " was null");

        dialog.Show();
    }


    
}

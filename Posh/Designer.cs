/*
 * Supplies sample view models for the WPF designer. Each property returns a filled instance only
 * in design mode and null at runtime, so XAML bindings can show sample data without building real
 * services. The notification sample uses a PoshException with several messages and content groups,
 * including one key with a null list and some very long texts, to exercise wrapping and scrolling.
 * The main-window sample shows the busy progress state.
 */
using Posh.Notifications;
using Posh.Pi;
using System.ComponentModel;
using System.Windows;

namespace Posh;

internal static class Designer
{
    public static NotificationDialogViewModel NotificationDialogView
    {
        get
        {
            // A new DependencyObject is used only to ask whether the designer is hosting the code;
            // outside it the property yields null.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return null;
            }
            var item = new PoshException
            {
                Title = "Mommy! I broke it!",
                Header = "Unknown Failure Of Stuff",
                Messages = {"This is a message", "This is another message"},
                MoreInfo = "This will display multiple lines\r\nThis is a lot of text to show that it will overflow and the text will scroll." +
                           "This is a lot of text to show that it will overflow and the text will scroll. " +
                           "This is a lot of text to show that it will overflow and the text will scroll. " +
                           "This is a lot of text to show that it will overflow and the text will scroll.",
                Content = { {"ABC123", new() { "Unknown Code:ABC", "Another error" } },
                            {"This is a really really long text", new() { "Foo bar deo" } },
                            {"Wrap text This is a really really long text with no extra content Wrap text This is a really really long text with no extra content Wrap text This is a really really long text with no extra content ", null } }
            };

            return new NotificationDialogViewModel(null)
            {
                Context = item
            };
        }
    }

    public static MainWindowViewModel MainWindowView
    {
        get
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return null;
            }
            return new MainWindowViewModel
            {
                IsBusy = true,
                ProgressText = "Download data",
                ProgressTitle = "1 of 5"
            };
        }
    }
}

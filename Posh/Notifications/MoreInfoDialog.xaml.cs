/*
 * Window that shows a notification's MoreInfo text: it registers its popup position and binds its
 * text box one way to Context.MoreInfo of whatever DataContext the opener assigns.
 */
using Posh.Pi;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace Posh.Notifications;

/// <summary>
/// Interaction logic for MoreInfoDialog.xaml
/// </summary>
public partial class MoreInfoDialog : WindowBase, WP.IPosition
{
    public MoreInfoDialog()
    {
        InitializeComponent();
        this.RegisterPosition(WP.Popup);
        MessageContent.SetBinding(TextBox.TextProperty, new Binding("Context.MoreInfo") { Mode = BindingMode.OneWay });
    }
}

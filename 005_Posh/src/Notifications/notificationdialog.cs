using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace Posh.Notifications;

/// <summary>
///     Interaction logic for NotificationDialog.xaml
/// </summary>
public partial class NotificationDialog : RadWindow
{
   /// <summary>
   /// Owned by whichever window is active; with no active window the dialog has no owner.
   /// </summary>
   public NotificationDialog()
   {
      InitializeComponent();
      Owner = Application.Current?.Windows.OfType<Window>()
                         .FirstOrDefault(x => x.IsActive);
   }
}

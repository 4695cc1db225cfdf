// Stand-in for Telerik UI for WPF, which is not served here: just the controls and members the
// app uses, as plain WPF controls, mapped to Telerik's XAML namespace.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls;

/// <summary>
/// A window of the app's own style.
/// </summary>
public class WindowBase : Window
{
    /// <summary>
    /// The caption text that the window's title element shows.
    /// </summary>
    public static readonly DependencyProperty CaptionProperty = TextBlock.TextProperty.AddOwner(typeof(WindowBase));
}

/// <summary>
/// A dialog window.
/// </summary>
public class RadWindow : WindowBase
{
}

public class RadToggleButton : ToggleButton
{
}

/// <summary>
/// A button drawn as a link.
/// </summary>
public class RadHyperlinkButton : Button
{
    public RadHyperlinkButton()
    {
        Cursor = System.Windows.Input.Cursors.Hand;
        BorderThickness = new Thickness(0);
        Background = System.Windows.Media.Brushes.Transparent;
        Foreground = System.Windows.Media.Brushes.Blue;
    }
}

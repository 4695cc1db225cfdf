using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace Posh.Pi;

/// <summary>
/// Window positions: a window that implements <see cref="IPosition"/> registers where it opens.
/// </summary>
public static class WP
{
	public interface IPosition
	{ }

	/// <summary>Centred over the window that owns it.</summary>
	public const WindowStartupLocation CenterParent = WindowStartupLocation.CenterOwner;

	/// <summary>Centred on the screen, apart from its owner.</summary>
	public const WindowStartupLocation Popup = WindowStartupLocation.CenterScreen;

	public static void RegisterPosition(this IPosition window, WindowStartupLocation position)
	{
		((Window)window).WindowStartupLocation = position;
	}

	/// <summary>
	/// Resolves a service, such as another window, from the app's services.
	/// </summary>
	public static T GetRequiredService<T>(this Window window) where T : notnull
	{
		return App.ServiceProvider!.GetRequiredService<T>();
	}
}

/*
 * Static paths and shared settings. A per-user folder under local application data holds the
 * dealer files and the log. EnsureDirectoriesExist creates the dealer folder and any missing
 * parents. GetImpersonation picks the ImpersonateDealers entry whose division matches the division
 * of a dealer code.
 */
using Posh.Pi.Models;
using System;
using System.IO;
using System.Linq;

namespace Posh.Pi;
internal class AppSettings
{
	/// <summary>
	/// Static field initializers run in textual order, so MyApplicationData can read
	/// LocalPimDirectory.
	/// </summary>
	public static string LocalPimDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PIM");
	// This folder is used to store the log file and the dealer files
	public static string MyApplicationData = Path.Combine(LocalPimDirectory, "Posh Demo");
	public static string DealerFilesDirectory => Path.Combine(MyApplicationData, "DealerFiles");
	public static string LogFilePath => Path.Combine(MyApplicationData, "Logs", "Demo.txt");

	public static Impersonation[] ImpersonateDealers;

	public const string FileName = "pi-current-version.xml";

	public static void EnsureDirectoriesExist()
	{
		if (!Directory.Exists(DealerFilesDirectory))
		{
			Directory.CreateDirectory(DealerFilesDirectory);
		}
	}
	/// <summary>
	/// ImpersonateDealers must be assigned before this is called; First throws when the array is
	/// null or no entry matches.
	/// </summary>
	public static Impersonation GetImpersonation(SalesDealerCode dealerVehicle)
	{
		return ImpersonateDealers.First(d => d.DivisionCode == dealerVehicle.Division);
	}

	public static class Default
	{
		public static string UsersName = Environment.UserName;
	}
}

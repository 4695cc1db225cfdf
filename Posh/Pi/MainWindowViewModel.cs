/*
 * A view model that loads the stored sales dealers into Dealers when it is constructed and runs
 * commands against the dealers the user selects. Compile runs download and extract steps for each
 * selected dealer code, and IsBusy, ProgressTitle and ProgressText report how far it has got. The
 * first compile after start-up, or after ClearDatabase resets isInitialized, copies configuration
 * from the remote database into the local one. The export commands query the local DemoDb for the
 * selection, write a CSV into the dealer files directory and open it. RequestTask holds the
 * current background task, so a failure is shown as a notification.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Posh.Notifications;
using Posh.Pi.Models;
using Precision.Common;
using ValteFen.Compiler;
using ValteFen.Compiler.Data;
using Posh.Data;
using Serilog;

namespace Posh.Pi;

public partial class MainWindowViewModel : ObservableObject 
{
	private readonly ILogger log = Log.ForContext<MainWindowViewModel>();

	public ObservableCollection<ObservableSalesDealer> Dealers { get; set; } = new();
	/// <summary>
	/// Every command that works on a selection reads this collection, and when it is empty Compile
	/// and both exports show a notification and do nothing else.
	/// </summary>
	public ObservableCollection<ObservableSalesDealer> SelectedDealers { get; set; } = new();

	[ObservableProperty] private bool isBusy;
	[ObservableProperty] private string? progressText;
	[ObservableProperty] private string? progressTitle;

	/// <summary>
	/// Handed out by GetNextDealerNumber in descending order, and lowered by LoadDealers to below
	/// the smallest stored dealer ID.
	/// </summary>
	private int nextDealerNumber = -1;

	/// <summary>
	/// Flattens each selected dealer's codes, so a dealer with two codes adds two entries. The
	/// ValteFen export filters on these codes.
	/// </summary>
	public string[] SelectedDealerCodes =>
	    SelectedDealers.SelectMany(x => x.DealerCodes).ToArray();

	private bool isInitialized;

	public Task RequestTask
	{
		get => requestTask;
		// SetPropertyAndNotifyOnCompletion raises a change when the task is assigned and again
		// when it completes, so the view can follow it.
		set => SetPropertyAndNotifyOnCompletion(ref requestTask, value);
	}
	private TaskNotifier requestTask;

	public MainWindowViewModel()
	{
		// The load is started without being awaited. If it fails, the user sees this notification
		// text instead of getting an exception.
		RequestTask = LoadDealers().ShowNotificationOnFailure("I can't read the database!");
	}

	[RelayCommand]
	public void ClearDatabase()
	{
		log.Information("Clearing Database: {DbPath}", DemoDb.DbPath);
		if(File.Exists(DemoDb.DbPath)) File.Delete(DemoDb.DbPath);
		// Resetting the flag makes the next compile copy the remote configuration into the newly
		// created database.
		isInitialized = false;
		DemoDb.CreateLocalDb(true);
		SelectedDealers.Clear();
		Dealers.Clear();
	}

	/// <summary>
	/// Both is ValteFen | Vin, so HasFlag is true for each and a "Both" compile runs the Vin steps
	/// before the ValteFen steps.
	/// </summary>
	[Flags] private enum ReportFlags { ValteFen = 0x01, Vin = 0x02, Both = 0x03 }

	[RelayCommand]
	public void Compile(string reports)
	{
		log.Information("Compiling {Reports}", reports);
		// The parameter must name a ReportFlags member such as "Both". Other text makes Enum.Parse
		// throw before IsBusy is set.
		var flag = Enum.Parse<ReportFlags>(reports);
		// IsBusy is set before the selection check, so the else branch has to clear it again. On
		// the compile path, the finally block in CompileAsync clears it.
		IsBusy = true;
		if(SelectedDealers.Any())
		    RequestTask = CompileAsync(flag).ShowNotificationOnFailure("Compile Failed");
		else
		{
		    IsBusy = false;
		    Notification.Show("No Dealers Selected", "Please select at least one dealer to compile");
		}
	}

	private async Task CompileAsync(ReportFlags flag)
	{
		log.Information("Compiling {Reports}", flag);
		try
		{
			var scopeFactory = App.ServiceProvider.GetRequiredService<IServiceScopeFactory>();
			using var scope = App.ServiceProvider.CreateScope();
			// The configuration store is refreshed before initialization and compiling, so both
			// steps see current settings.
			ConfigurationStoreFactory.RefreshConfigurationStoreIfStale(scope.ServiceProvider);
			// After this succeeds once, isInitialized skips it on later compiles.
			if(!isInitialized) await Initialize(scopeFactory);
			var wbdo = scope.ServiceProvider.GetRequiredService<WbdoDownloader>();
			var compiler = App.ServiceProvider.GetRequiredService<SalesVinCompiler>();
			var dealerCodes = SelectedDealers.SelectMany(x => x.GetDealerCodes()).ToArray();
			log.Information("Compiling {Reports} for:{dealers}", flag, dealerCodes);
			int index = 0;
			foreach (var dealer in dealerCodes)
			{
				// The Vin and ValteFen downloads for a dealer use this same zip path, and each
				// download is extracted before the next step runs.
				var path = Path.Combine(AppSettings.DealerFilesDirectory, $"{dealer.DealerCode}.zip");
				var impersonateAs = AppSettings.GetImpersonation(dealer);
				// For example, the third of five dealer codes shows "3 of 5".
				ProgressTitle = $"{index+1} of {dealerCodes.Length}";
				if(flag.HasFlag(ReportFlags.Vin))
				{
					ProgressText = "downloading Vins";
					log.Information("Downloading Vins for {dealer} to {path}", dealer.DealerCode, path);
					await wbdo.DownloadVinZipFile(dealer.DealerCode, path, impersonateAs);
					ProgressText = "extracting Vins";
					log.Information("Extracting Vins for {dealer} to {path}", dealer.DealerCode, path);
					await compiler.ExtractVinFile(path, dealer);
				}
				if(flag.HasFlag(ReportFlags.ValteFen))
				{
					ProgressText = "downloading ValteFens";
					log.Information("Downloading ValteFens for {dealer} to {path}", dealer.DealerCode, path);
					await wbdo.DownloadValteFenZipFile(dealer.DealerCode, path, impersonateAs);
					ProgressText = "extracting ValteFens";
					log.Information("Extracting ValteFens for {dealer} to {path}", dealer.DealerCode, path);
					// The extraction is moved onto a thread-pool thread with Task.Run.
					await Task.Run(() => wbdo.ExtractValteFenZipFile(path));
					ProgressText = "compiling ValteFens";
					log.Information("Compiling ValteFens for {dealer}", dealer.DealerCode);
					await SalesValteFenCompiler.Run(dealer.DealerCode, scopeFactory);
				}
				log.Information("Cleaning up files for {dealer}", dealer.DealerCode);
				// Removes every file in the directory whose name contains the dealer code,
				// including the downloaded zip.
				Directory.GetFiles(AppSettings.DealerFilesDirectory, "*" + dealer.DealerCode + "*").ForEach(File.Delete);
				index++;
			}
			log.Information("All Done");
		}
		finally
		{
			// The finally block clears the progress text even when a step throws. The exception
			// still propagates to ShowNotificationOnFailure.
			ProgressTitle = "";
			ProgressText = "";
			IsBusy = false;
		}
	}

	[RelayCommand]
	public async Task LaunchPosh()
	{
		// Only fills the local custom colors, and only when that table is empty. It does not set
		// isInitialized.
		await Initialize();
		log.Information("Launching Posh");
		var psi = new ProcessStartInfo("Posh.exe", "demo") { UseShellExecute = false, CreateNoWindow = true };
		// Dispose releases only the Process object. The started program keeps running.
		Process.Start(psi)!.Dispose();
	}

	[RelayCommand]
	public async Task ExportValteFenSalesData()
	{
		log.Information("Exporting Sales Data");
		if(SelectedDealers.Any())
		{
			using var db = new DemoDb(false);
			var rows = await db.ValteFenExports.Where(x => SelectedDealerCodes.Contains(x.DealerCode)).ToArrayAsync();
			var lines = rows.Select(x=>$"{x.DealerName},{x.DealerCode},{x.CategoryCode},{x.InventoryMix},{x.TargetMix},{x.MarketHeat},{x.Var2Target}").ToArray();
			// The header columns are in the same order as the fields in each line.
			var csv = "Dealer,DealerCode,Category,InventoryMix,TargetMix,MarketHeat,Var2Target\n" + string.Join("\n", lines);
			var path = Path.Combine(AppSettings.DealerFilesDirectory, "SalesData.csv");
			File.WriteAllText(path, csv);
			// With UseShellExecute, the CSV opens in whichever application the shell associates
			// with it.
			var psi = new ProcessStartInfo(path) { UseShellExecute = true, CreateNoWindow = true };
			Process.Start(psi)!.Dispose();
		}
		else
		{
			Notification.Show("No Dealers Selected", "Please select at least one dealer");
		}
	}

	[RelayCommand]
	public async Task ExportVinData()
	{
		log.Information("Exporting Vin Data");
		if(SelectedDealers.Any())
		{
			using var db = new DemoDb(false);
			// VIN rows are matched by dealer ID, while ValteFen rows are matched by dealer code.
			var selectedDealerIDs = SelectedDealers.Select(x=>x.SalesDealer.DealerID).ToArray();
			var rows = await db.VinExports.Where(x => selectedDealerIDs.Contains(x.DealerID)).ToArrayAsync();
			// Nullable dates become empty fields when null. Extra is wrapped in quotes.
			var lines = rows.Select(x => $"{x.DealerName},{x.DealerCode},{x.Vehicle},{x.Available},{x.OrderType},{x.Status},{x.DaysOnLot},{x.ModelYear},{x.OrderNumber},{x.Body},{x.Pep},{x.Powertrain},{x.Paint},{x.Trim},{x.Package1},{x.Package2},{x.Package3},{x.Wheelbase},{x.Navigation},{x.Roof},{x.Wheels},{x.Tow},{x.Option1},{x.Option2},{x.Option3},{x.Axle},{x.Tires},{x.Emission},\"{x.Extra}\",{x.SoldDate?.ToShortDateString()},{x.VIN},{x.ScheduledDate?.ToShortDateString()},{x.ProductionDate?.ToShortDateString()},{x.ShipDate?.ToShortDateString()},{x.ArrivalDate?.ToShortDateString()},{x.SoldDate?.ToShortDateString()},{x.PriorDealer},{x.Trade},{x.OrderSource}").ToArray();
			var csv = "Dealer,DealerCode,Vehicle,Avail,OT,Status,DOL,MY,Order,Body,Pep,PT,Paint,Trim,Pkg,Pkg,Pkg,WB,Nav,Roof,Wheel,Tow,Opt,Opt,Opt,Axle,Tires,Emis,Extra,Sold On,Vin,Sched,Prod,Ship,Arrive,Sold,Prior,Traded,Src\n" + string.Join("\n", lines);
			var path = Path.Combine(AppSettings.DealerFilesDirectory, "VinData.csv");
			File.WriteAllText(path, csv);
			var psi = new ProcessStartInfo(path) { UseShellExecute = true, CreateNoWindow = true };
			Process.Start(psi)!.Dispose();
		}
		else
		{
			Notification.Show("No Dealers Selected", "Please select at least one dealer");
		}
	}

	public bool HasSelectedDealers()
	{
		// This is the same check the commands make before they act.
		return  SelectedDealers.Any();
	}
    
    public int GetNextDealerNumber()
    {
        // Returns the current value and then decrements it. For example, after a load where the
        // smallest ID is -3, the counter is Math.Min(-3, 0) - 1 = -4, so the calls return -4, then
        // -5.
        return nextDealerNumber--;
    }

	private async Task LoadDealers() 
	{
		using var db = new DemoDb(false);
		var dealers = await db.SalesDealers.ToArrayAsync();
		// Min throws on an empty sequence, so with no stored dealers the counter keeps its
		// starting value of -1. New numbers stay below zero and below every stored ID.
		if(dealers.Any())
		    nextDealerNumber = Math.Min(dealers.Min(x => x.DealerID), 0)-1;
		// Dealers is filled only after the query has completed, so the list stays empty until
		// loading finishes.
		foreach (var dealer in dealers)
		{
			Dealers.Add(new ObservableSalesDealer(dealer));
		}
	}

	/// <summary>
	/// Copies the vehicle specialty config, the custom colors, the standard vehicle names, the
	/// compiler setup and the impersonation dealers from the remote database. isInitialized is set
	/// last, so if any step fails it stays false and the next compile retries.
	/// </summary>
	private async Task Initialize(IServiceScopeFactory scopeFactory)
	{
		log.Information("Initializing");
		using var scope = scopeFactory.CreateScope();
		using var localDb = new DemoDb(false);
		using var remoteDb = scope.ServiceProvider.GetRequiredService<RemoteDb>();
		localDb.SaveVehicleSpecialtyConfig(remoteDb);
		await localDb.UpdateCustomColors(remoteDb);
		await remoteDb.ConfigureStandardVehicleNames();
		var compiler = scope.ServiceProvider.GetRequiredService<SalesVinCompiler>();
		await compiler.Initialize(remoteDb);
		AppSettings.ImpersonateDealers = await remoteDb.GetImpersonateDealers();
		isInitialized = true;
	}

    /// <summary>
    /// A lighter static initialization used before launching Posh. It only copies the custom
    /// colors, and only into an empty local table.
    /// </summary>
    internal static async Task Initialize()
    {
        var scopeFactory = App.ServiceProvider.GetRequiredService<IServiceScopeFactory>();
        using var scope = scopeFactory.CreateScope();
        using var remoteDb = scope.ServiceProvider.GetRequiredService<RemoteDb>();
        using var db = new DemoDb(false);
        if (!db.CustomColors.Any())
        {
            await db.UpdateCustomColors(remoteDb);
        }
    }
}

/*
 * Drives the app's dealer import and its download, compile and export steps end to end on a
 * temporary folder that holds the local SQLite database, the dealer files and the zips a local
 * HTTP server hands out, with remote tables seeded in the constructor. BuildServices reads the
 * server address and dealer files folder, so it works only after the constructor has run. Import
 * and the second test's Compile repeat the main window's steps, and Compile deletes the dealer's
 * files after each run so later runs start over.
 */
using System.IO.Compression;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Posh.Data;
using Posh.Pi;
using Precision.Common.HttpClients;
using Precision.Common.Slack;
using Precision.Vin.Compiler;
using ValteFen.Compiler;
using ValteFen.Compiler.Data;
using WbdoStandIn;
using Xunit;

namespace Posh.Tests;

/// <summary>
/// The jobs' last steps through the app's own classes, loaded from Posh.Pi.dll, with the local
/// database in a temporary folder (DemoDb's and AppSettings' folders are static, so these tests
/// share a collection).
/// </summary>
[Collection("App statics")]
public sealed class AppJobTests : IDisposable
{
    /// <summary>
    /// Holds the remote tables seeded below; BuildServices hands its Options to the services in
    /// place of the connection string's.
    /// </summary>
    readonly RemoteDbStandInFile remote = new();
    /// <summary>
    /// One folder per test instance is app data folder, zip source for the server and database
    /// folder; Dispose deletes it whole.
    /// </summary>
    readonly string directory = Directory.CreateTempSubdirectory("posh").FullName;
    readonly WbdoStandInServer wbdo;
    /// <summary>As MainWindowViewModel hands out numbers to new dealers with no dealer stored.</summary>
    int nextDealerNumber = -1;

    public AppJobTests()
    {
        // Serves {sales code}.zip from this folder, so a zip a test writes here, such as
        // F12345.zip, is what the downloader receives.
        wbdo = new WbdoStandInServer(directory);
        AppSettings.MyApplicationData = directory;
        Directory.CreateDirectory(AppSettings.DealerFilesDirectory);
        DemoDb.DbPath = Path.Combine(directory, PoshDbContext.DbName);
        // Pooling is off so a disposed context releases the database file, letting Dispose delete
        // the folder.
        DemoDb.DbOptions = new DbContextOptionsBuilder().UseSqlite($"Data Source={DemoDb.DbPath};Pooling=False;").Options;
        // Migrated as DemoDb.CreateLocalDb does.
        using (var poshContext = new PoshDbContext(DemoDb.DbOptions))
            poshContext.Database.Migrate();
        using (var context = new DemoDb(false))
            context.Database.Migrate();

        // Seeds what the tests depend on: code 12345 of division F has an F-150 2025 and 54321 of
        // L a Navigator, the Lariat specialty is tied to body W1F, body W1E with 300A maps to
        // group G, and the IYST rows carry the category codes the sales export expects.
        remote.Execute(@"
INSERT INTO vwActiveDealerCodes VALUES (1,'12345','F','USA'), (1,'54321','L','USA'), (2,'A1111','C','CANADA');
INSERT INTO vwDealerVehicles VALUES (1,'12345','Dealer One','USA','NE','F-150','F-150|2025',1,0,0,'F'),
    (1,'54321','Dealer One','USA','NE','Navigator','Navigator|2025',0,0,0,'L');
INSERT INTO ValteFen_Category_Sort VALUES ('Body','01','01'), ('Pep','02','02'), ('Paint','03','03'), ('Entity','04','04');
INSERT INTO Vehicle_Name VALUES ('F150','F-150','F150');
INSERT INTO Vehicle_Specialty VALUES ('F-150','Lariat','Body','W1F');
INSERT INTO VIN_Template VALUES ('F-150','Tow Pkg','Tow'), ('Ranger','Tow Pkg','Tow');
INSERT INTO ValteFen_PTGrouping_Lookup VALUES ('F-150','W1E','300A','G');
INSERT INTO ValteFen_Replacement_IYST (Vehicle, OldValue, NewValue, ConcepCode) VALUES ('F-150','XLT 4x4','XLT 4x4','W2L.P/G|H'), ('F-150','Lariat 4x4','Lariat 4x4','W3L.P/G|L');");
    }

    public void Dispose()
    {
        // The listener and remote database are closed before the folder is deleted.
        wbdo.Dispose();
        remote.Dispose();
        Directory.Delete(directory, true);
    }

    /// <summary>App.ConfigureServices' registration of the non-WPF parts, with the remote database at its stand-in.</summary>
    ServiceProvider BuildServices()
    {
        // The dealer files folder and server address are read here, so this must run after the
        // constructor set them.
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ConnectionStrings:DefaultConnection"] = "Server=(remote)",
            ["ValteFenDirectory"] = AppSettings.DealerFilesDirectory,
            ["Wbdo:Url"] = wbdo.BaseUrl,
        }).Build();
        var services = new ServiceCollection().AddSingleton<IConfiguration>(config);
        services.AddOptions()
                .AddLogging()
                .AddValteFenCompiler(config)
                .AddSingleton<SalesVinCompiler>()
                .AddScoped<SalesValteFenCompiler>()
                .AddScoped<WbdoDownloader>()
                .AddScoped<RemoteDb>()
                .AddSingleton<VinDetailCompiler>();
        services.AddDatabaseConfig(config)
                .AddSlackHttpClient(config)
                .AddWbdoHttpClient();
        // AddDatabaseConfig's LocalDbContext options are dropped and remote.Options registered in
        // their place; doing this before AddDatabaseConfig would let its registration back in.
        services.RemoveAll<DbContextOptions<LocalDbContext>>();
        services.AddScoped(_ => remote.Options);
        return services.BuildServiceProvider();
    }

    /// <summary>MainWindow's import: a stored name keeps its ID and is replaced, a new one gets the next number.</summary>
    void Import(RemoteDb remoteDb, params string[] lines)
    {
        foreach (var line in lines)
        {
            // A new DemoDb per line lets each line find dealers saved by the lines before it.
            using var db = new DemoDb(false);
            var dealer = new ObservableSalesDealer(new SalesDealer(line.Split(',').Select(x => x.Trim()).ToArray()));
            // A stored name keeps its ID and is updated; a new one takes -1, then -2 and so on.
            if (db.TryFindDealerID(dealer.DealerName, out var dealerID))
            {
                dealer.SalesDealer.DealerID = dealerID;
                db.UpdateDealer(remoteDb, dealer);
            }
            else
            {
                dealer.SalesDealer.DealerID = nextDealerNumber--;
                db.SaveDealerVehicles(remoteDb, dealer);
            }
        }
    }

    [Fact]
    public void Imported_dealers_get_the_vehicles_of_their_divisions_and_a_stored_name_is_replaced()
    {
        using var services = BuildServices();
        using var remoteDb = services.CreateScope().ServiceProvider.GetRequiredService<RemoteDb>();

        // Dealer One is new and gets -1 with codes 12345 and 54321, Dealer Two gets -2; the second
        // import finds Dealer One by name, keeps -1 and leaves it with 12345 alone.
        Import(remoteDb, "Dealer One,F12345,L54321", "22222,Dealer Two");
        Import(remoteDb, "Dealer One,F12345");

        using var db = new DemoDb(false);
        Assert.Equal(new[] { ("Dealer One", -1, "12345", (string)null), ("Dealer Two", -2, "22222", null) },
            db.SalesDealers.OrderBy(x => x.DealerName).AsEnumerable().Select(x => (x.DealerName, x.DealerID, x.LanromexCode, x.LincolnCode)));
        // Ordered by ID, -2 comes first; the Navigator of code 54321 no longer belongs to Dealer
        // One.
        Assert.Equal(new[] { (-2, "22222", "F-150", 2025), (-1, "12345", "F-150", 2025) },
            db.DealerVehicles.OrderBy(x => x.DealerID).AsEnumerable().Select(x => (x.DealerID, x.DealerCode, x.VehicleName, x.Year)));
    }

    static void AddEntry(ZipArchive zip, string name, string text)
    {
        // Disposing the writer closes the entry, which a zip in create mode needs before the next
        // entry is opened.
        using var writer = new StreamWriter(zip.CreateEntry(name).Open());
        writer.Write(text);
    }

    [Fact]
    public async Task A_dealers_report_zip_compiles_VIN_and_ValteFen_rows_that_replace_the_last_run_and_export()
    {
        // Two header-led sections: a stock VIN with every option and an arrival date, and a sold
        // VIN with those cells empty.
        const string csv = "VIN,Status,Body,EquipmentGroup,Engine,Trans,Paint,Tow Pkg,Moonroof,ArrivalDate\n"
            + "1FT001,Stock,W1E,300A,99D,44R,UM,53A,17D,2025-01-02\n"
            + "VIN,Status,Body,EquipmentGroup,Engine,Trans,Paint,Tow Pkg,Moonroof,ArrivalDate\n"
            + "1FT002,Sold,W1F,500A,99T,44R,YZ,,,\n";
        // One report file is saved and copied into four zip entries for different vehicles and
        // years.
        var report = ValteFenCompileTests.Report(12.5m).Section("Entity", "Body",
            new[] { ("XLT 4x4", "XLT SuperCrew (W1E)", 6, 60m, 4) },
            new[] { ("Lariat 4x4", "Lariat SuperCrew (W1F)", 4, 40m, 2) }).Save(directory, "report.html");
        using (var zip = ZipFile.Open(Path.Combine(directory, "F12345.zip"), ZipArchiveMode.Create))
        {
            AddEntry(zip, "12345_F150_2025_VinDetail.csv", csv);
            // Both VIN entries hold the same two rows; the count of 2 asserted below shows rows
            // from only one are stored.
            AddEntry(zip, "12345_Edge_2025_VinDetail.csv", csv);
            foreach (var name in new[] { "F-150_2025", "F-150_2024", "F-150_2023", "Bronco_2025" })
                zip.CreateEntryFromFile(report, $"ValteFen_F12345_{name}_Mix.html");
        }
        using var services = BuildServices();
        using var scope = services.CreateScope();
        var vinCompiler = services.GetRequiredService<SalesVinCompiler>();
        using (var remoteDb = scope.ServiceProvider.GetRequiredService<RemoteDb>())
        {
            Import(remoteDb, "Dealer One,F12345");
            // MainWindowViewModel.Initialize's remote configuration.
            using (var localDb = new DemoDb(false))
            {
                localDb.SaveVehicleSpecialtyConfig(remoteDb);
                await localDb.UpdateCustomColors(remoteDb);
            }
            await remoteDb.ConfigureStandardVehicleNames();
            await vinCompiler.Initialize(remoteDb);
            AppSettings.ImpersonateDealers = await remoteDb.GetImpersonateDealers();
        }
        // Only the Lanromex code is set, so exactly one dealer code comes out.
        var selected = new ObservableSalesDealer(new SalesDealer { DealerID = -1, DealerName = "Dealer One", LanromexCode = "12345" });
        var dealer = Assert.Single(selected.GetDealerCodes());
        var downloader = scope.ServiceProvider.GetRequiredService<WbdoDownloader>();
        string[] extracted = null;

        // MainWindowViewModel.CompileAsync's steps for one dealer code, with its clean-up.
        async Task<(int, int)> Compile(bool vin, bool valteFen)
        {
            var path = Path.Combine(AppSettings.DealerFilesDirectory, $"{dealer.DealerCode}.zip");
            var impersonateAs = AppSettings.GetImpersonation(dealer);
            if (vin)
            {
                await downloader.DownloadVinZipFile(dealer.DealerCode, path, impersonateAs);
                await vinCompiler.ExtractVinFile(path, dealer);
            }
            if (valteFen)
            {
                await downloader.DownloadValteFenZipFile(dealer.DealerCode, path, impersonateAs);
                downloader.ExtractValteFenZipFile(path);
                await SalesValteFenCompiler.Run(dealer.DealerCode, services.GetRequiredService<IServiceScopeFactory>());
            }
            // The listing is taken before clean-up so the last run's extracted files can be
            // checked.
            extracted = Directory.GetFiles(AppSettings.DealerFilesDirectory).Select(Path.GetFileName).Order().ToArray();
            // Every file whose name holds the dealer code goes, the zip included, so each run
            // downloads again.
            Directory.GetFiles(AppSettings.DealerFilesDirectory, "*" + dealer.DealerCode + "*").ToList().ForEach(File.Delete);
            using var db = new DemoDb(false);
            return (db.VinDetails.Count(), db.ValteFenDetails.Count());
        }

        // A VIN-only run stores the two CSV rows and no ValteFen rows.
        Assert.Equal((2, 0), await Compile(true, false));
        var compiled = await Compile(false, true);
        Assert.True(compiled.Item2 > 0);
        // "Both" replaces the rows of the runs before it, and not those of a vehicle whose name
        // starts with this one's.
        using (var db = new DemoDb(false))
        {
            // Read untracked, so Add inserts the renamed copy as a further row instead of changing
            // the one read.
            var other = db.ValteFenDetails.AsNoTracking().First();
            other.VehicleName = "F-150 Lightning";
            db.ValteFenDetails.Add(other);
            db.SaveChanges();
        }
        // The copied row must survive the next run, so one more ValteFen row is expected.
        compiled.Item2++;
        Assert.Equal(compiled, await Compile(true, true));
        // Only F-150 files were extracted, renamed after code 12345; the Edge CSV and Bronco
        // report left nothing behind.
        Assert.Equal(new[] { "12345.F-150.2025.csv", "12345.F-150.Cur.html", "12345.F-150.Pre.html", "12345.zip" }, extracted);

        // An insert that fails keeps the rows of the last run.
        using (var db = new DemoDb(false))
            db.Database.ExecuteSqlRaw(@"CREATE TRIGGER NoVin BEFORE INSERT ON vwPosh_Vin_Detail BEGIN SELECT RAISE(ABORT, 'disk full'); END;
CREATE TRIGGER NoValteFen BEFORE INSERT ON vwPosh_ValteFen_Detail BEGIN SELECT RAISE(ABORT, 'disk full'); END;");
        // With both triggers aborting inserts, a ValteFen run returns without throwing and the
        // counts stay those of the last run.
        Assert.Equal(compiled, await Compile(false, true));
        // A VIN run under the same triggers throws DbUpdateException, and the counts below show
        // its old rows kept.
        await Assert.ThrowsAsync<DbUpdateException>(() => Compile(true, false));
        using (var db = new DemoDb(false))
            Assert.Equal(compiled, (db.VinDetails.Count(), db.ValteFenDetails.Count()));

        using (var db = new DemoDb(false))
        {
            Assert.True(db.ValteFenProgress.Single().Imported);
            // The Lariat specialty's rows point at its own family totals.
            var lariat = db.ValteFenDetails.Where(x => x.VehicleName == "F-150|Lariat" && x.FamilySegmentTotalIndex >= 0).ToArray();
            Assert.NotEmpty(lariat);
            // Each Lariat row must match a family total on vehicle name, segment total ID and
            // family segment.
            Assert.Empty(lariat.Where(x => !db.FamilyTotals.Any(t => t.VehicleName == x.VehicleName && t.SegmentTotalID == x.FamilySegmentTotalIndex && t.FamilySegment == x.FamilySegment)));
            Assert.DoesNotContain(lariat, x => x.Category == "Body" && x.CategoryCode != "W1F");
            // The exports' own queries, as ExportVinData and ExportValteFenSalesData filter them.
            var vins = await db.VinExports.Where(x => new[] { -1 }.Contains(x.DealerID)).OrderBy(x => x.VIN).ToArrayAsync();
            Assert.Equal(new[] { "1FT001", "1FT002" }, vins.Select(x => x.VIN));
            var stock = vins[0];
            Assert.Equal(("Dealer One", "F-150", "12345", 2025), (stock.DealerName, stock.Vehicle, stock.DealerCode, stock.ModelYear));
            // Tow takes the Tow Pkg column's 53A and Extra the Moonroof column's 17D.
            Assert.Equal(("300A", "44R", "53A", "17D"), (stock.Pep, stock.Trans, stock.Tow, stock.Extra));
            // The |G suffix matches the grouping row for body W1E with 300A.
            Assert.Equal(("D/R", "W1E.D/R|G", "x"), (stock.Powertrain, stock.CatalogCode, stock.Available));
            Assert.Equal(new DateTime(2025, 1, 2), stock.ArrivalDate);
            // The sold VIN's W1F with 500A has no grouping row, and its catalog code has no
            // suffix.
            Assert.Equal(("W1F.T/R", ""), (vins[1].CatalogCode, vins[1].Available));

            var sales = await db.ValteFenExports.Where(x => selected.DealerCodes.Contains(x.DealerCode)).ToArrayAsync();
            // The category codes are the IYST rows' ConcepCode values for XLT 4x4 and Lariat 4x4.
            Assert.Equal(new[] { ("Dealer One", "W2L.P/G|H", 0.63, 0.6), ("Dealer One", "W3L.P/G|L", 0.38, 0.4) },
                sales.Select(x => (x.DealerName, x.CategoryCode, x.InventoryMix.Value, x.TargetMix.Value)));
        }
    }
}

/*
 * Local SQLite database for demo data, built on PoshDbContext and stored at DbPath, with keyless
 * entities read through fixed SQL queries. CreateLocalDb applies both contexts' migrations to the
 * same file at startup and rebuilds the file once if that fails. The remaining methods copy data
 * from a RemoteDb into this database: dealers and their vehicles, specialty configs and custom
 * colors. GetDealerVehiclesForCompiler turns stored dealer vehicles into the compiler's own type.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using EFCore.BulkExtensions;
using ValteFen.Compiler.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Posh.Data;
using Posh.Notifications;
using Posh.Pi.Models;
using Precision.Common;
using Serilog;

namespace Posh.Pi;

public class DemoDb : PoshDbContext
{
   private readonly bool isDesigner;
   
   public static string DbPath = Path.Combine(AppSettings.LocalPimDirectory, "Posh Demo", DbName);

   /// <summary>
   /// With pooling off, closing a connection releases the file, which CreateLocalDb relies on when
   /// it deletes the database to rebuild it.
   /// </summary>
   public static DbContextOptions DbOptions = new DbContextOptionsBuilder().UseSqlite($"Data Source={DbPath};Pooling=False;").Options;
   public DbSet<SalesDealer> SalesDealers { get; set; } = null!;
   public DbSet<vwValteFenExport> ValteFenExports { get; set; } = null!;
   public DbSet<vwVinExport> VinExports { get; set; } = null!;

   /// <summary>
   /// Only this constructor sets isDesigner; the other constructors leave it false.
   /// </summary>
   public DemoDb(bool isDesigner = false)
      : base(DbOptions)
   {
      this.isDesigner = isDesigner;
   }

   protected DemoDb(DbContextOptions options)
      : base(options)
   { }

   public DemoDb(DbContextOptions<DemoDb> options)
      : base(options)
   { }
   
   protected override void OnModelCreating(ModelBuilder modelBuilder)
   {
      base.OnModelCreating(modelBuilder);
      // Dealers are keyed by name, so two dealers with the same name cannot both be tracked.
      modelBuilder.Entity<SalesDealer>()
                  .HasKey(e => new {e.DealerName});
      modelBuilder.Entity<vwValteFenExport>(entity =>
                                            {
                                               entity.HasNoKey();

                                               entity.ToView("vwValteFenExport");
                                               // InventoryMix is stock plus in-transit over the
                                               // family total, with nulls counted as 0 and the CAST
                                               // avoiding integer division. For example, 30 plus 10
                                               // over 200 gives 0.2, and with a TargetMix of 0.25
                                               // Var2Target is -0.05.
                                               const string VALTEFEN_DETAIL_QUERY = /*lang=sqlite*/@"WITH cte AS (
	SELECT 
    d.[DealerCode]
	,d.VehicleName
    ,[CategoryCode]
	,ROUND((IFNULL(DealerInventoryVolume,0) + IFNULL(DealerInventoryInTransit,0)) / CAST(t.DealerInventoryTotal AS FLOAT),2) AS InventoryMix
    ,ROUND([TargetMix],2) AS TargetMix
	,ROUND(MarketArea_Heat,2) AS MarketHeat
  FROM vwPosh_ValteFen_Detail d
  JOIN vwPosh_ValteFen_Family_Total t ON d.DealerID = t.DealerID AND d.FamilySegmentTotalIndex = t.SegmentTotalID AND d.VehicleName = t.VehicleName AND d.Period = t.Period
  WHERE d.VehicleName = 'F-150' AND CategoryCode IN ('W2L.P/G|H', 'W3L.P/G|L','W3K.P/G|F','W2K.P/G|G')
	  AND DataFormatLevel = 'Summary'
	  AND d.Period = 'Current'
	  AND Category = 'Entity'
)
SELECT
	[DealerName]
    ,d.[DealerCode]
    ,d.[CategoryCode]
    ,d.[InventoryMix]
    ,d.[TargetMix]
    ,d.[MarketHeat]
	,(InventoryMix - TargetMix) AS Var2Target
  FROM cte d
  JOIN vwDealerVehicles dc ON d.DealerCode = dc.DealerCode AND d.VehicleName = dc.Name
  ORDER BY DealerName, CategoryCode";
                                               entity.ToSqlQuery(VALTEFEN_DETAIL_QUERY);
                                            });
      
      modelBuilder.Entity<vwVinExport>(entity =>
                                       {
                                          entity.HasNoKey();

                                          entity.ToView("vwVinExport");
                                          entity.HasNoDiscriminator();
                                          // Returns every VIN detail column plus the dealer name,
                                          // matching rows on dealer ID and vehicle name.
                                          const string VIN_DETAIL_QUERY = /*lang=sqlite*/@"
    SELECT dc.DealerName, v.*
    FROM vwPosh_Vin_Detail v
    JOIN vwDealerVehicles dc ON v.DealerID = dc.DealerID AND v.Vehicle = dc.Name";
                                          entity.ToSqlQuery(VIN_DETAIL_QUERY);
                                       });
      
      if (isDesigner)
      {
         SalesDbContextFactory.IgnoreInheritedModels(modelBuilder);
      }
   }
   
   public static void CreateLocalDb(bool retry = true)
   {
      if (!Directory.Exists(AppSettings.MyApplicationData))
      {
         Directory.CreateDirectory(AppSettings.MyApplicationData);
      }

      try
      {
         // The base context's migrations run before this context's, and both run against the same
         // file through DbOptions.
         using (var poshContext = new PoshDbContext(DbOptions))
         {
            poshContext.Database.Migrate();
         }

         using (var context = new DemoDb(false))
         {
            context.Database.Migrate();
         }
      }
      catch (Exception exception)
      {
         App.CloseSplashScreen();
         // The first failure deletes the file and retries once with retry false, and the notice is
         // shown only after the rebuild succeeds. A second failure is logged and rethrown to the
         // caller, which during startup is OnStartup.
         if (retry)
         {
            Log.Error(exception, "Failed to migrate " + DbPath + ". Deleting db and retrying");
            File.Delete(DbPath);
            CreateLocalDb(false);
            exception.ShowNotificationDialog("I totally failed to update the local database.\r\nBut don't worry, I'll just rebuild it.");
            return;
         }
         
         Log.Error(exception, "CreateLocalDb Failed. Not retrying");
         throw;
      }
   }

   public bool TryFindDealerID(string dealerName, out int dealerID)
   {
      // A missing name yields 0, so an ID of 0 is reported as not found.
      dealerID = DealerVehicles.FirstOrDefault(d => d.DealerName == dealerName)?.DealerID ?? 0;
      return dealerID != 0;
   }

   public async Task UpdateCustomColors(RemoteDb remoteDb)
   {
      CustomColor[] customColors = await remoteDb.CustomColors.ToArrayAsync();
      
      // Remote colors are inserted or updated by key, and local rows missing from the remote set
      // are kept.
      await this.BulkInsertOrUpdateAsync(customColors);
   }

   public ValteFen.Compiler.Data.DealerVehicle[] GetDealerVehiclesForCompiler(string dealerCode)
   {
      IQueryable<Data.DealerVehicle> dbDealerVehicles = DealerVehicles.Where(x => x.DealerCode == dealerCode);
      // All configs are loaded once and grouped by vehicle name instead of being queried for each
      // vehicle.
      var allConfigs = SpecialtyConfigs.ToArray().GroupBy(x => x.VehicleName).Select(x => new{VehicleName = x.Key,Configs= x.ToArray()}).ToArray();
      // The JSON round trip runs the dealer query and copies properties with matching names from
      // the database type to the compiler's type.
      ValteFen.Compiler.Data.DealerVehicle[] dealerVehicles = JsonConvert.DeserializeObject<ValteFen.Compiler.Data.DealerVehicle[]>(JsonConvert.SerializeObject(dbDealerVehicles))!;
      foreach (ValteFen.Compiler.Data.DealerVehicle dealerVehicle in dealerVehicles)
      {
         var existingConfigs = allConfigs.FirstOrDefault(x => x.VehicleName == dealerVehicle.VehicleName);
         // A vehicle with no configs gets null rather than an empty array.
         dealerVehicle.SpecialtyConfigs = existingConfigs?.Configs.Select(x => new VehicleSpecialtyConfig
                                                       {
                                                          SpecialtyName = x.SpecialtyName,
                                                          Category = x.Category,
                                                          VehicleName = x.VehicleName,
                                                          CategoryCodes = x.CategoryCodesString,
                                                       }).ToArray();
      }
      
      return dealerVehicles;
   }

   public void SaveDealerVehicles(RemoteDb remoteDb, ObservableSalesDealer dealer)
   {
      SaveDealerVehicles(remoteDb, new[] { dealer });
   }

   /// <summary>
   /// The remote vehicle list is fetched once for all dealers, and one SaveChanges writes every
   /// dealer and vehicle together.
   /// </summary>
   public void SaveDealerVehicles(RemoteDb remoteDb, ObservableSalesDealer[] dealers)
   {
      ValteFen.Compiler.Data.DealerVehicle[] vehicles = remoteDb.GetVehicles();

      foreach (ObservableSalesDealer dealer in dealers)
      {
         SalesDealers.Add(dealer.SalesDealer);
         
         var dealerVehicles = VehicleConverter.ConvertToPoshDealerVehicles(dealer, vehicles).ToArray();
         DealerVehicles.AddRange(dealerVehicles);
      }
      
      SaveChanges();
   }
   
   public void UpdateDealer(RemoteDb remoteDb, ObservableSalesDealer dealer)
   {
      // ExecuteDelete runs at once against the database, outside the change tracker, so the old
      // rows are gone before SaveDealerVehicles adds the new ones.
      SalesDealers.Where(x => x.DealerID == dealer.SalesDealer.DealerID).ExecuteDelete();
      DealerVehicles
        .Where(x => x.DealerID == dealer.SalesDealer.DealerID)
        .ExecuteDelete();
      SaveDealerVehicles(remoteDb, dealer);
   }

   public void SaveVehicleSpecialtyConfig(RemoteDb remoteDb)
   {
      // Remote configs are read before the local table is cleared, so a failed remote read leaves
      // the local rows untouched.
      SpecialtyConfig[] configs = remoteDb.SpecialtyConfigs.ToArray();
      SpecialtyConfigs.BatchDelete();
      SpecialtyConfigs.AddRange(configs);
      SaveChanges();
   }
}

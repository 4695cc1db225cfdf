using EFCore.BulkExtensions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Posh.Data;
using Posh.Pi;
using Posh.Pi.Converters;
using Precision.Common.Data;
using ValteFen.Compiler;
using Xunit;

namespace Posh.Tests;

public sealed class LocalDatabaseTests : IDisposable
{
    readonly string path = Path.Combine(Path.GetTempPath(), $"posh-{Guid.NewGuid():N}.db");
    DbContextOptions Options => new DbContextOptionsBuilder().UseSqlite($"Data Source={path};Pooling=False;").Options;

    public void Dispose() => File.Delete(path);

    /// <summary>As SalesValteFenCompiler.CompileAndSaveValteFens stores a compiled vehicle.</summary>
    async Task StoreValteFens(ValteFenCompiler compiler)
    {
        using var db = new PoshDbContext(Options);
        var vehicle = compiler.Vehicle;
        var vehicleNamePattern = vehicle.VehicleName + "%";
        db.Database.ExecuteSqlInterpolated($@"
            DELETE FROM vwPosh_ValteFen_Detail WHERE DealerCode = {vehicle.DealerCode} AND VehicleName like {vehicleNamePattern};
            DELETE FROM vwPosh_ValteFen_Family_Total WHERE DealerID = {vehicle.DealerID} AND VehicleName like {vehicleNamePattern};
            DELETE FROM ValteFen_Progress WHERE DealerID = {vehicle.DealerID} AND VehicleName = {vehicle.VehicleName};");
        await db.BulkInsertAsync(ValteFenConverter.ConvertValteFens(compiler.ValteFenRecords.ToArray()));
        await db.BulkInsertAsync(compiler.Journal.FamilyTotals);
        db.ValteFenProgress.Add(ValteFenConverter.ConvertProgress(compiler.Progress));
        await db.SaveChangesAsync();
    }

    [Fact]
    public async Task Migrated_schema_keeps_dealer_vehicles_compiled_rows_and_totals_that_the_exports_join()
    {
        using (var db = new PoshDbContext(Options))
            db.Database.Migrate();

        using var valteFen = new ValteFenCompileTests();
        valteFen.remote.Execute(@"
CREATE TABLE vwActiveDealerCodes (DealerID INTEGER, DealerCode TEXT, DivisionCode TEXT, Country TEXT);
INSERT INTO vwActiveDealerCodes VALUES (1,'D1','F','USA'), (1,'L1','L','USA');
INSERT INTO ValteFen_Category_Sort VALUES ('Body','01','01'), ('Pep','02','02'), ('Paint','03','03');
INSERT INTO vwDealerVehicles VALUES (1,'D1','Dealer One','USA','NE','F-150','F-150|2025',1,0,0,'F'),
    (1,'L1','Dealer One','USA','NE','Navigator','Navigator|2025',0,0,0,'L');");

        // DemoDb.SaveDealerVehicles: a dealer with only a Lanromex code keeps the F division's vehicles.
        var dealer = new ObservableSalesDealer(new SalesDealer { DealerID = 1, DealerName = "Dealer One", LanromexCode = "D1" });
        using (var remoteDb = new RemoteDb(valteFen.remote.Options))
        using (var db = new PoshDbContext(Options))
        {
            db.DealerVehicles.AddRange(dealer.ConvertToPoshDealerVehicles(remoteDb.GetVehicles()));
            db.SaveChanges();
        }

        ValteFenCompileTests.Report(12.5m).Save(valteFen.directory, "D1.F-150.Cur.html");
        using var services = valteFen.BuildServices();
        using var scope = services.CreateScope();
        var compiler = valteFen.Compile(scope);
        await StoreValteFens(compiler);
        await StoreValteFens(compiler);

        // SalesVinCompiler.ExtractVinFile's save.
        var vins = new[] { new VinDetail { DealerID = 1, DealerCode = "D1", Vehicle = "F-150", VIN = "1FT001", ModelYear = 2025, EquipmentGroup = "300A" } };
        for (var run = 0; run < 2; run++)
        {
            using var db = new PoshDbContext(Options);
            db.Database.ExecuteSqlRaw("DELETE FROM vwPosh_Vin_Detail WHERE DealerID = {0} AND Vehicle IN ({1});", 1, "F-150");
            await db.BulkInsertAsync(JsonConvert.DeserializeObject<VINDetailRecord[]>(JsonConvert.SerializeObject(vins)));
        }

        using (var db = new PoshDbContext(Options))
        {
            var vehicle = db.DealerVehicles.Single();
            Assert.Equal(("F-150", "D1", 2025, "USA", true), (vehicle.VehicleName, vehicle.DealerCode, vehicle.Year, vehicle.Country, vehicle.HasEntity));
            Assert.Equal(compiler.ValteFenRecords.Count, db.ValteFenDetails.Count());
            Assert.Equal(compiler.Journal.FamilyTotals.Count, db.FamilyTotals.Count());
            Assert.True(db.ValteFenProgress.Single().Imported);

            // The joins of DemoDb's vwValteFenExport and vwVinExport queries.
            var mixes = db.Database.SqlQueryRaw<double>(@"
                SELECT (IFNULL(DealerInventoryVolume,0) + IFNULL(DealerInventoryInTransit,0)) / CAST(t.DealerInventoryTotal AS FLOAT) AS Value
                FROM vwPosh_ValteFen_Detail d
                JOIN vwPosh_ValteFen_Family_Total t ON d.DealerID = t.DealerID AND d.FamilySegmentTotalIndex = t.SegmentTotalID AND d.VehicleName = t.VehicleName AND d.Period = t.Period
                JOIN vwDealerVehicles dc ON d.DealerCode = dc.DealerCode AND d.VehicleName = dc.Name
                WHERE DataFormatLevel = 'Summary' AND d.Period = 'Current' AND Category = 'Body' AND TargetMix IS NOT NULL").ToArray();
            Assert.NotEmpty(mixes);
            Assert.Equal(1.0, mixes.Sum(), 3);
            var vin = db.Database.SqlQueryRaw<vwVinExport>(@"
                SELECT dc.DealerName, v.*
                FROM vwPosh_Vin_Detail v
                JOIN vwDealerVehicles dc ON v.DealerID = dc.DealerID AND v.Vehicle = dc.Name").ToArray().Single();
            Assert.Equal(("Dealer One", "1FT001", "300A"), (vin.DealerName, vin.VIN, vin.Pep));
        }
        SqliteConnection.ClearAllPools();
    }
}

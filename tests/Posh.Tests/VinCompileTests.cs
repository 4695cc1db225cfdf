using System.IO.Compression;
using Posh.Pi;
using Precision.Common;
using Precision;
using Precision.Common.Data;
using Precision.Fatr.Shared;
using Precision.Vin.Compiler;
using Xunit;

namespace Posh.Tests;

public sealed class VinCompileTests : IDisposable
{
    readonly RemoteDbStandInFile remote = new();
    readonly string directory = Directory.CreateTempSubdirectory("vin").FullName;

    public void Dispose()
    {
        remote.Dispose();
        Directory.Delete(directory, true);
    }

    string Zip(string name, params (string entry, string text)[] entries)
    {
        var path = Path.Combine(directory, name);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var (entry, text) in entries)
        {
            using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
            writer.Write(text);
        }
        return path;
    }

    [Fact]
    public async Task A_VIN_report_zip_compiles_into_VIN_details_with_the_remote_configuration()
    {
        remote.Execute(@"
CREATE TABLE vwActiveDealerCodes (DealerID INTEGER, DealerCode TEXT, DivisionCode TEXT, Country TEXT);
CREATE TABLE Vehicle_Name (ReportVehicleName TEXT, StandardVehicleName TEXT, ClientVehicleName TEXT);
CREATE TABLE VIN_Template (VehicleName TEXT, VinFileColumnName TEXT, VinTableColumnName TEXT);
CREATE TABLE VIN_Template_Code_Mapping (VehicleName TEXT, ColumnName TEXT, ConcepCode TEXT, NewCode TEXT);
CREATE TABLE ValteFen_PTGrouping_Lookup (Vehicle TEXT, BodyCode TEXT, PepCode TEXT, PTGrouping TEXT);
INSERT INTO vwActiveDealerCodes VALUES (1,'12345','F','USA'), (1,'54321','L','USA'), (2,'A1111','C','CANADA');
INSERT INTO vwDealerVehicles VALUES (1,'12345','Dealer One','USA','NE','F-150','F-150|2025',0,0,0,'F');
INSERT INTO Vehicle_Name VALUES ('F150','F-150','F150');
INSERT INTO VIN_Template VALUES ('F-150','Tow Pkg','Tow');
INSERT INTO ValteFen_PTGrouping_Lookup VALUES ('F-150','W1E','300A','G');");
        const string csv = "VIN,Status,Body,EquipmentGroup,Engine,Trans,Paint,Tow Pkg,Moonroof,ArrivalDate\n"
            + "1FT001,Stock,W1E,300A,99D,44R,UM,53A,17D,2025-01-02\n"
            + "VIN,Status,Body,EquipmentGroup,Engine,Trans,Paint,Tow Pkg,Moonroof,ArrivalDate\n"
            + "1FT002,Sold,W1F,500A,99T,44R,YZ,,,\n";
        var zip = Zip("12345.zip", ("12345_F150_2025_VinDetail.csv", csv), ("12345_Edge_2025_VinDetail.csv", csv));

        // SalesVinCompiler.Initialize, then ExtractVinFile up to the save.
        using var remoteDb = new RemoteDb(remote.Options);
        await remoteDb.ConfigureStandardVehicleNames();
        var vehicleNames = remoteDb.GetVehicles().Select(x => x.VehicleName).ToArray();
        var compiler = new VinDetailCompiler();
        await compiler.LoadVinConfigurations(vehicleNames, remoteDb);
        using var builder = VinZipEntry_Builder.Create(zip, Serilog.Log.Logger, compiler.ConfigCollection[string.Empty].FeatureToPropertyMapping)
            .SetDestinationDirectory(directory)
            .OpenZipForReading()
            .ExcludeEntries(x => vehicleNames.None(v => v.Equals(VehicleNameFormatter.Standardize(x.Vehicle), StringComparison.OrdinalIgnoreCase)))
            .ExtractData(out var vins);
        var details = compiler.CreateVinDetails(vins);

        Assert.Equal(new[] { "1FT001", "1FT002" }, details.Select(x => x.VIN));
        Assert.True(File.Exists(Path.Combine(directory, "12345.F-150.2025.csv")));
        Assert.False(File.Exists(Path.Combine(directory, "12345.Edge.2025.csv")));
        var stock = details[0];
        Assert.Equal(("F-150", "12345", 2025), (stock.Vehicle, stock.DealerCode, stock.ModelYear));
        Assert.Equal(("44R", "53A", "17D"), (stock.Trans, stock.Tow, stock.Extra));
        Assert.Equal(("D/R", "W1E.D/R|G", "x"), (stock.Powertrain, stock.CatalogCode, stock.Available));
        Assert.Equal(new DateTime(2025, 1, 2), stock.ArrivalDate);
        Assert.Equal(("W1F.T/R", ""), (details[1].CatalogCode, details[1].Available));
    }

    [Fact]
    public void A_ValteFen_zip_unpacks_the_current_year_and_the_newest_previous_year_of_vehicles_carried()
    {
        var zip = Zip("D1.zip",
            ("ValteFen_F12345_F-150_2025_Mix.html", "cur"), ("ValteFen_F12345_F-150_2024_Mix.html", "pre"),
            ("ValteFen_F12345_F-150_2023_Mix.html", "older"), ("ValteFen_F12345_F-150_2026_Mix.html", "next"),
            ("ValteFen_F12345_Bronco_2025_Mix.html", "not carried"));
        var current = new Vehicle[] { new() { Name = "F-150", Year = 2025 } };

        using var builder = ValteFenZipEntry_Builder.Create(zip);
        var entries = builder.ReadEntries().SetItterations(current).SetDestinationDirectory(directory)
            .ExtractValidEntriesToTempDirectory().GetAllEntries();

        Assert.Equal(new[] { "12345.F-150.Cur.html", "12345.F-150.Pre.html" },
            Directory.GetFiles(directory, "*.html").Select(Path.GetFileName).Order());
        Assert.Equal("pre", File.ReadAllText(Path.Combine(directory, "12345.F-150.Pre.html")));
        Assert.Equal(3, entries.Count(x => !x.ShouldBeExtracted));
    }

    [Fact]
    public void Vehicle_names_are_standardized_from_the_name_table()
    {
        VehicleNameFormatter.SetStandardFormats(new() { ["Super Duty"] = new[] { "F-SERIES SD", "Super Duty" } });

        Assert.Equal("F-SERIES SD", VehicleNameFormatter.Standardize(" super duty "));
        Assert.Equal("Maverick", VehicleNameFormatter.Standardize("Maverick"));
        Assert.True(VehicleNameFormatter.GetStandardNames("Super Duty", out var names));
        Assert.Equal("Super Duty", names[1]);
        Assert.False(VehicleNameFormatter.GetStandardNames("Ranger", out names));
        Assert.Equal(new[] { "Ranger", "Ranger" }, names);
    }
}

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using ValteFen.Compiler;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Fabrication;
using ValteFen.Compiler.Standardizations;
using Xunit;

namespace Posh.Tests;

/// <summary>The compile hashes through one shared builder, so it never runs beside another.</summary>
[Collection("App statics")]
public sealed class ValteFenCompileTests : IDisposable
{
    /// <summary>
    /// Each test instance owns its own database file and report directory, and Dispose removes
    /// both.
    /// </summary>
    internal readonly RemoteDbStandInFile remote = new();
    internal readonly string directory = Directory.CreateTempSubdirectory("valtefen").FullName;

    /// <summary>
    /// The dealer vehicle every compile runs for. Its DealerCode and VehicleName match the D1.F-150
    /// prefix of the report file names and the vwDealerVehicles row the first test inserts.
    /// </summary>
    public static readonly DealerVehicle F150 = new()
    {
        DealerID = 1, DealerCode = "D1", DealerName = "Dealer One", Country = "USA", RegionCode = "NE",
        VehicleName = "F-150", VehicleKey = "F-150|2025", Brand = "F"
    };

    public void Dispose()
    {
        remote.Dispose();
        Directory.Delete(directory, true);
    }

    /// <summary>The program's registration, with the remote database options pointed at the stand-in.</summary>
    public ServiceProvider BuildServices()
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ValteFenDirectory"] = directory,
            ["ConnectionStrings:DefaultConnection"] = "Server=(remote)",
        }).Build();
        var services = new ServiceCollection().AddSingleton<IConfiguration>(config).AddValteFenCompiler(config);
        services.RemoveAll<DbContextOptions<LocalDbContext>>();
        services.AddScoped(_ => remote.Options);
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// The mix argument is the dealer sales mix percent of the 300A rows, so the Current and
    /// Previous reports differ only there. The empty category in the second Body/Pep row is never
    /// written, since only a group's first row carries the category description.
    /// </summary>
    public static ValteFenReport Report(decimal mix) => new ValteFenReport()
        .Section("Body", "Pep",
            new[] { ("XLT SuperCrew (W1E)", "300A Mid Equipment Group", 6, mix, 4), ("", "301A High Equipment Group", 2, 25m, 1) },
            new[] { ("Lariat SuperCrew (W1F)", "500A Lariat Group", 4, 50m, 2) })
        .Section("Pep", "Body",
            new[] { ("300A Mid Equipment Group", "XLT SuperCrew (W1E)", 6, mix, 4) },
            new[] { ("500A Lariat Group", "Lariat SuperCrew (W1F)", 4, 50m, 2) })
        .Section("Body", "Paint",
            new[] { ("XLT SuperCrew (W1E)", "Agate Black (UM)", 3, 40m, 2), ("", "Old White Name", 5, 60m, 3) });

    internal ValteFenCompiler Compile(IServiceScope scope)
    {
        scope.UpdateScopedDealerVehicle(F150);
        var compiler = scope.ServiceProvider.GetRequiredService<ValteFenCompiler>();
        // Reads each report matching the compiler's FileFilter. A failure is recorded in
        // Progress.Message instead of being thrown, as the malformed report test shows.
        foreach (var file in Directory.GetFiles(directory, compiler.FileFilter))
            compiler.ReadValteFensFromFile(file);
        compiler.Compile();
        return compiler;
    }

    [Fact]
    public void A_report_pair_compiles_into_detail_summary_and_combined_rows()
    {
        // Seeds sort orders for the three categories, a replacement of Old White Name by Oxford
        // White with code YZ, a custom total over body W1E, and the dealer's vehicle row.
        remote.Execute(@"
INSERT INTO ValteFen_Category_Sort VALUES ('Body','01','01'), ('Pep','02','02'), ('Paint','03','03');
INSERT INTO ValteFen_Replacement_IYST (Vehicle, OldValue, NewValue, ConcepCode) VALUES ('F-150','Old White Name','Oxford White','YZ');
INSERT INTO ValteFen_CustomTotals_Configuration VALUES (1,'F-150','All XLT','XLT total',1,'Body','W1E','');
INSERT INTO vwDealerVehicles VALUES (1,'D1','Dealer One','USA','NE','F-150','F-150|2025',0,0,0,'F');");
        // The Cur and Pre file names give the Current and Previous periods, and the compile adds a
        // Combined period on top of them.
        Report(12.5m).Save(directory, "D1.F-150.Cur.html");
        Report(20m).Save(directory, "D1.F-150.Pre.html");

        using var services = BuildServices();
        using var scope = services.CreateScope();
        var compiler = Compile(scope);
        var records = compiler.ValteFenRecords;

        // A null message means no step reported a failure during reading or compiling.
        Assert.Null(compiler.Progress.Message);
        Assert.Equal(new[] { "Combined", "Current", "Previous" }, records.Select(x => x.Period).Distinct().Order());
        Assert.All(records, x => Assert.NotNull(x.HashKey));

        var current = records.Single(x => x.Period == "Current" && x.Category == "Body" && x.SubCategory == "Pep"
            && x.SummaryOrDetail == "Detail" && x.SubCategoryCode == "300A");
        // W1E is the code in parentheses in the row's category description "XLT SuperCrew (W1E)".
        Assert.Equal("W1E", current.CategoryCode);
        // The report's 12.5% becomes the fraction 0.125, and the Previous report's 20% becomes
        // 0.20.
        Assert.Equal(0.125m, current.DealerSalesMix);
        Assert.Equal(0.20m, records.Single(x => x.Period == "Previous" && x.Category == "Body" && x.SubCategory == "Pep"
            && x.SummaryOrDetail == "Detail" && x.SubCategoryCode == "300A").DealerSalesMix);

        // The row named Old White Name is renamed and recoded by the Replacement_IYST row seeded
        // above.
        Assert.Contains(records, x => x.SubCategoryDescription == "Oxford White" && x.SubCategoryCode == "YZ");
        Assert.All(new[] { "Body", "Pep", "Paint" }, c => Assert.Contains(records, x => x.Category == c && x.SummaryOrDetail == "Summary"));
        Assert.NotEmpty(compiler.Journal.FamilyTotals);
        Assert.Contains(records, x => x.TargetMix != null);

        // The integrity checks name the detail tables the report lacks, and a detail code
        // without a summary is not taken for a pruned one.
        var integrity = new DataIntegrity(compiler, F150);
        // The report holds only Body/Pep, Pep/Body and Body/Paint sections, so a Body/Options
        // entry appears among the missing tables.
        Assert.False(integrity.All_Vital_Tables_Exist(out var missing));
        Assert.Contains(new[] { "Body", "Options", "" }, missing);
        records.Add(current with { CategoryCode = "W9Z", HashKey = null });
        Assert.True(integrity.No_Codes_Pruned(out _));
    }

    [Fact]
    public void Records_keep_value_equality_conflict_letters_whole_codes_and_body_pep_codes()
    {
        // A copy hashes like its original before it has a HashKey, and fingerprints keep text
        // split across properties, and null and empty, apart.
        var record = new ValteFenRecord { Category = "Body", CategoryCode = "W1E", SubCategory = "Pep" };
        Assert.Single(new HashSet<ValteFenRecord> { record, record with { } });
        Assert.NotEqual(StandardizeAddFingerprint.CreateFingerprint(record),
            StandardizeAddFingerprint.CreateFingerprint(record with { CategoryCode = "W1", CategoryDescription = "E" }));
        Assert.NotEqual(StandardizeAddFingerprint.CreateFingerprint(record),
            StandardizeAddFingerprint.CreateFingerprint(record with { CategoryDescription = "" }));

        // Two records with one fingerprint get letters, and an exact copy goes with its original.
        var a = record with { DealerSalesMix = 0.1m };
        a.HashKey = StandardizeAddFingerprint.CreateFingerprint(a);
        // The third element equals the first, so only two records remain, lettered A and B in
        // input order.
        var conflicts = new[] { a, a with { DealerSalesMix = 0.2m }, a with { } }.HandleConflictingRecords();
        Assert.Equal(new char?[] { 'A', 'B' }, conflicts.Select(x => x.ConflictKey));

        // Specialty and custom total codes are matched whole or skipped when missing.
        var kept = FabricateVehicleSpecialty.SelectedSpecialtyCategories(
            new[] { a, a with { CategoryCode = "W1" }, a with { CategoryCode = null } }, "Body", "W1E,W1F");
        Assert.Equal(new[] { a }, kept);
        // Only the record with SubCategoryCode 300A is found, even though CategoryCodes is empty.
        Assert.Single(FabricateCustomTotalRows.FindChildRecords(new[] { a with { SubCategoryCode = "300A" }, a with { SubCategoryCode = null } },
            new CustomTotalsChildrenSearchCriteria { CategoryCodes = new(), SubCategoryCodes = new() { "300A" } }));

        // A body pep without its own pep takes the pep of the Pep row with its description.
        var bodyPep = new ValteFenRecord { Category = "BodyPep", CategoryCode = "", CategoryDescription = "XLT SuperCrew (W1E)", SubCategoryCode = "Paint" };
        var pep = new ValteFenRecord { Category = "Pep", CategoryCode = "300A", SubCategoryDescription = "XLT SuperCrew (W1E)", SubCategoryCode = "W1E" };
        // The Pep row's SubCategoryDescription matches the body pep's CategoryDescription, so its
        // SubCategoryCode W1E and CategoryCode 300A are joined into W1E-300A.
        new StandardizeSetConcepCodes().Standardize(new[] { bodyPep, pep });
        Assert.Equal("W1E-300A", bodyPep.CategoryCode);
    }

    [Fact]
    public void The_reader_skips_group_ends_and_spacers_and_carries_the_category_description()
    {
        var path = Report(12.5m).Save(directory, "D1.F-150.Cur.html");

        var reader = new ValteFen.Reader.RawHtmlReader(F150, path);
        var rows = reader.LoadValteFensFromFile(false);

        // Seven rows, because the three sections hold 3, 2 and 2 data rows. Each group's groupEnd
        // Total row and tableLabel2 spacer row yield no record.
        Assert.Equal(7, rows.Length);
        Assert.All(rows, x => Assert.Equal("Current", x.Period));
        var second = rows.Single(x => x.SubCategoryDescription == "301A High Equipment Group");
        Assert.Equal("XLT SuperCrew (W1E)", second.CategoryDescription);
        // The reader keeps the percent as written (25). The compile test's 0.125 for 12.5 shows
        // that the division by 100 happens later.
        Assert.Equal(25m, second.DealerSalesMix);
        // The header's scheduling date has one-digit month and day.
        Assert.Equal(new DateTime(2025, 1, 6), reader.ReportInfo.SchedulingStartDate);
    }

    [Fact]
    public void A_malformed_report_is_noted_and_a_step_out_of_journal_order_is_refused()
    {
        // Only a Pre file is written, and it holds an empty table with no section tables.
        File.WriteAllText(Path.Combine(directory, "D1.F-150.Pre.html"), "<html><body><table></table></body></html>");
        using var services = BuildServices();
        using var scope = services.CreateScope();

        var compiler = Compile(scope);

        // The compile fails and records this in Progress.Message without throwing. Reading the
        // file again afterwards replaces the message with the reader's own complaint.
        Assert.StartsWith("Compile Failed", compiler.Progress.Message);
        compiler.ReadValteFensFromFile(Path.Combine(directory, "D1.F-150.Pre.html"));
        Assert.StartsWith("Malformed Pre Report: No section tables", compiler.Progress.Message);

        var standards = scope.ServiceProvider.GetRequiredService<ValteFen.Compiler.Standardizations.StandardizationFactory>();
        // Even on empty input, running a step directly checks the journal order.
        // StandardizeSortBroker must come after StandardizeSetConcepCodes, and the exception
        // message names that step.
        var error = Assert.Throws<InvalidOperationException>(() =>
            standards.StandardizeRecords<ValteFen.Compiler.Standardizations.StandardizeSortBroker>(Array.Empty<ValteFenRecord>()));
        Assert.Contains("AFTER StandardizeSetConcepCodes", error.Message);
    }
}

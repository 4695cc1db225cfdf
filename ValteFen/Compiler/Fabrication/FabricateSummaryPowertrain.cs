/*
 * Builds Powertrain summary rows. The input is filtered by the Powertrain category and split by
 * Period. Within each period, rows are combined per CategoryDescription. Each combined row is
 * copied with SummaryOrDetail "Summary", Category "Powertrain" and the subcategory fields blanked.
 * Family fields and fingerprints are then set once over all periods together.
 */
using Serilog;
using ValteFen.Compiler.Data;
using Serilog.Context;
using ValteFen.Compiler.Standardizations;

namespace ValteFen.Compiler.Fabrication;

public class FabricateSummaryPowertrain : ISummaryFabricator
{
    private readonly ILogger log;
    private readonly string categorySort;

    public string[] MustRunBefore => Array.Empty<string>();
    /// <summary>
    /// Names FabricateBodyPep as a fabricator that has to run before this one.
    /// </summary>
    public string[] MustRunAfter => new string[] { nameof(FabricateBodyPep) };

    public FabricateSummaryPowertrain(ValteFenCategorySort[] sorts)
    {
        categorySort = sorts.GetSummarySort("Powertrain");
        log = Log.ForContext("SourceContext", "FabricateSummaryPowertrain");
    }

    public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
    {
        // Null or empty input returns an empty array before any filtering or grouping.
        if (records == null || records.Length == 0)
        {
            return Array.Empty<ValteFenRecord>();
        }

        var result = new List<ValteFenRecord>();

        foreach (var period in records.FilterByCategoryAndTransposeIfMissing("Powertrain").GroupBy(x => x.Period).ToArray())
        {
            // Every log entry written while this period is processed carries its Period key;
            // disposing at the end of the iteration removes the property.
            using var _ = LogContext.PushProperty("Periods", period.Key);

            var periodRows = period.GetRecordsForTableUsingBestCategory(log, true);

            var summaryRecords = CreateSummaryRecords(periodRows);
            result.AddRange(summaryRecords);
        }

        // These run on the joined output of every period, not per period.
        return result
            .SetFamilyFields()
            .SetFingerprint()
            .ToArray();
    }

    public ValteFenRecord[] CreateSummaryRecords(IEnumerable<ValteFenRecord> records)
    {
        // The with expression yields modified copies, so the records that Aggregate returned are
        // not changed in place.
        return new CombineActions.ActionsBuilder()
            .SetGroupRecordsByFunction(x => x.CategoryDescription)
            .With(records)
            .SetAlterValteFenFunction(FabricateSummaryBody.SetCombinedUsingPeriodsForSummary)
            .Aggregate()
            .Select(f => f with { SummaryOrDetail = "Summary", Category = "Powertrain", SubCategory = "", SubCategoryDescription = "", SubCategoryCode = "", RawSubCategoryDescription = null })
            .ToArray();
    }
}

/*
 * Builds Body table records for each period that FindPeriodsWithoutCategory returns for the Body
 * category. For each such period it takes the records whose SubCategory is Body, swaps their
 * columns and aggregates them. The results for all periods are returned in one array, and null or
 * empty input yields an empty array.
 */
using ValteFen.Compiler.Data;
using Precision.Common;
using Serilog;
using Serilog.Context;

namespace ValteFen.Compiler.Fabrication;

public class FabricateBody : IFabricator, IJournalAware
{
    readonly ILogger log = Log.ForContext("SourceContext", "FabricateBody");
    public string[] MustRunBefore => Array.Empty<string>();
    public string[] MustRunAfter => Array.Empty<string>();

    public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
    {
        if (records == null || records.Length == 0)
        {
            return Array.Empty<ValteFenRecord>();
        }
        var periodsMissingBody = records.FindPeriodsWithoutCategory(nameof(ValteFenCategory.Body));
        var allRecords = new List<ValteFenRecord>();
        foreach (var period in periodsMissingBody)
        {
            // The Period property is attached to log events only until this loop pass ends, when
            // the using disposes it.
            using var context = LogContext.PushProperty("Period", period);
            log.Information("Creating Body table");
            // Rows group on CategoryDescription plus SubCategoryDescription, while totals group
            // and join on CategoryDescription alone, so every row in a category shares one total.
            var periodRecords = records.Where(x => x.Period == period).ToArray().Where(x => x.SubCategory == nameof(ValteFenCategory.Body))
                .SwapColumns().Configure()
                .SetGroupRecordsByFunction(x => x.CategoryDescription + x.SubCategoryDescription)
                .SetTotalsGroupByFunction(x => x.CategoryDescription)
                .SetJoinTotalsOnFunction(x => x.CategoryDescription)
                .Aggregate();
            allRecords.AddRange(periodRecords);
        }
        return allRecords.ToArray();
    }
}

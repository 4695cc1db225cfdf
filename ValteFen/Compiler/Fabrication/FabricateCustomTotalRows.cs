/*
 * Builds custom total rows from records that earlier fabricators produced, driven by a list of
 * configured families. For each family, records are narrowed by category and by Summary or Detail
 * level. Each of the family's search rows then picks child records by code and groups them by
 * period, and each group is aggregated into one record relabelled with the family title and row
 * description. Each total that is built is logged together with its children in the shared
 * journal. When aggregation fails, the total is replaced by null and dropped.
 */
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;
using Precision.Common;
using Serilog;

namespace ValteFen.Compiler.Fabrication;

public class FabricateCustomTotalRows: IFabricator, IJournalAware
{
    private readonly ILogger log;
    private readonly CustomTotalsSearch[] configurations;
    private readonly Journal journal;

    public FabricateCustomTotalRows(CustomTotalsSearch[] configurations, Journal journal)
    {
        this.log = Log.ForContext("SourceContext", "FabricateCustomTotalRows");
        this.configurations = configurations;
        this.journal = journal;
    }

    /// <summary>
    /// Runs after the summary fabricators so their Summary records exist to be totalled, and before
    /// FabricateFamilySegmentTotals, which reads records marked "Totals".
    /// </summary>
    public string[] MustRunBefore => new[] { "FabricateFamilySegmentTotals" };
    public string[] MustRunAfter => new[] { "FabricateSummaryBody", "FabricateSummaryBodyPep", "FabricateSummaryEntity", "FabricateSummaryPep" };

    /// <summary>
    /// Creates the custom Totals rows and returns them
    /// </summary>
    /// <returns>The Familyname and Category, Counts, and sums</returns>
    public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
    {
        var rows = new List<ValteFenRecord>();


        foreach (var family in configurations)
        {
            // The family-level filter is computed once and reused for every search row of that
            // family.
            var recordsForFamily = FilterByCategory(records, family);

            foreach (var row in family.SearchCriteria)
            {
                //A. Get Family and Category and create data for that family/category
                var recordsForRow = FindChildRecords(recordsForFamily, row);

                // Each period gets its own total, so a row whose children span three periods
                // yields up to three records.
                var usableRows = recordsForRow.GroupBy(x => x.Period).Select(
                    x => CreateValteFenRecord(family, row, x.ToArray()))
                    .ToArray();

                rows.AddRange(usableRows.Where(x => x != null));
            }
        }


        if (rows.None())
        {
            return Array.Empty<ValteFenRecord>();
        }

        return rows.ToArray();

    }

    /// <summary>
    /// Category matching ignores case. If no search row lists subcategory codes, only Summary
    /// records are kept; otherwise only Detail records are kept.
    /// </summary>
    private ValteFenRecord[] FilterByCategory(ValteFenRecord[] records, CustomTotalsSearch criteria)
    {
        var categoryMatch = records.Where(x => criteria.Categories.Contains(x.Category, StringComparer.InvariantCultureIgnoreCase)).ToArray();
        if (categoryMatch.None()) { return Array.Empty<ValteFenRecord>(); }

        if (criteria.SearchCriteria.All(x => x.SubCategoryCodes.IsNullOrEmpty()))
        {
            categoryMatch = categoryMatch.Where(x => x.SummaryOrDetail == "Summary").ToArray();
        }
        else
            categoryMatch = categoryMatch.Where(x => x.SummaryOrDetail == "Detail").ToArray();


        // With a single configured category, no best-category choice is needed.
        if (criteria.Categories.Count == 1) { return categoryMatch; }

        
        // Only matched categories from this fixed set are candidates. For example, if the matched
        // records fall in Body, Pep and Paint, the candidates are Body and Pep.
        var bestCategories = categoryMatch.Select(x => x.Category).ToHashSet();
        bestCategories.IntersectWith(new[] { "Body", "BodyPep", "Pep", "Powertrain", "Entity" });
        // This point is reached only when categoryMatch was non-empty, so records.First() has an
        // element. A vehicle name containing "|" removes Body, which leaves just Pep in the
        // example above.
        if (records.First().VehicleName.Contains("|"))
        {
            bestCategories.Remove("Body");
        }

        categoryMatch = categoryMatch.GetRecordsForTableUsingBestCategory(log,
            false,
            bestCategories.ToArray());

        return categoryMatch;
    }

    /// <summary>
    /// The code filters are combined with AND. When both code lists are empty, every record passes.
    /// </summary>
    public static ValteFenRecord[] FindChildRecords(ValteFenRecord[] recordsToSearch, CustomTotalsChildrenSearchCriteria criteria)
    {
        var filteredRecords = recordsToSearch.AsEnumerable();

        // An empty code list adds no filter. The match is a substring test, so code "A1" also
        // matches "A12"; a record without a code matches none.
        if (criteria.CategoryCodes.Any())
        {
            filteredRecords = filteredRecords.Where(x => criteria.CategoryCodes.Any(code => x.CategoryCode?.Contains(code) == true));
        }

        if (criteria.SubCategoryCodes.Any())
        {
            filteredRecords = filteredRecords.Where(x => criteria.SubCategoryCodes.Any(code => x.SubCategoryCode?.Contains(code) == true));
        }

        return filteredRecords.ToArray();

    }

    /// <summary>
    /// Aggregates one period's records, chunked by vehicle name, and then overwrites the labels.
    /// Category becomes the family title, the level becomes "Totals", and the sort keys come from
    /// the config ID and row sort. The code and description fields are cleared, and the record is
    /// tagged with a target-mix formula attribute.
    /// </summary>
    private ValteFenRecord CreateValteFenRecord(CustomTotalsSearch family, CustomTotalsChildrenSearchCriteria criteria, ValteFenRecord[] valteFens)
    {

        var combined = new CombineActions.ActionsBuilder()
            .SetChunkValteFensFunction(r => r.GroupBy(x => x.VehicleName).Select(x => x.ToArray()).ToArray())
            .With(valteFens)
            .Aggregate()
            .Select(f => f with {
                Category = family.Title,
                SummaryOrDetail = "Totals",
                CategoryDescription = criteria.RowDescription,
                Sorts = new Sorting()
                        .Set(Sorting.Position.CategorySort, family.ConfigID.ToString())
                        .Set(Sorting.Position.CustomSort, criteria.RowSort.ToString()),
                CategoryCode = string.Empty,
                SubCategoryCode = string.Empty,
                SubCategory = string.Empty,
                SubCategoryDescription = string.Empty,
                RawCategoryDescription = string.Empty,
                RawSubCategoryDescription = string.Empty,
                Attributes = Attributes.Create(Attributes.TargetMixFormula,
                    PerformCalculations.TrgMixFx.Fx_2_MS.ToString())
            }).SetFamilyFields().ToArray();

        // If aggregation yields nothing, First throws, the warning is logged, and null is
        // returned, which the caller leaves out of its row list.
        try
        {
            // Only the first aggregated record is used, even if the aggregation returns several.
            var result = combined.First();
            Attributes.AppendAttribute(result, Attributes.IsCustomTotal);
            // The journal keeps the parent total together with every record that fed it.
            journal.ValteFenTotalRecords.Add(new CustomTotalsValteFenRecord
            {
                Parent = result,
                Children = valteFens,
            });

            return result;
        }
        catch(Exception ex)
        {
            this.log.Warning("Failed to create ValteFenTotal record {reason}", ex.GetErrorMessages());
            return null;
        }
    }
}

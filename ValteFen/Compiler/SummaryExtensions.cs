/*
 * Chooses one category from a given set of names and returns only that category's records, picking
 * the one whose records have the largest summed RegionInventoryTotal. Matching is on SubCategory,
 * or on Category when the flag is false, and ignores case. The shorter overload searches Body, Pep
 * and Paint. If no records match, it logs an error and returns an empty array.
 */
using ValteFen.Compiler.Data;

using Precision.Common;

using Serilog;

namespace ValteFen.Compiler;

public static class SummaryExtensions
{
    public static readonly string[] SubCategoriesForSummary = { "Body", "Paint", "Pep", "Powertrain" };

    internal static ValteFenRecord[] GetRecordsForTableUsingBestCategory(this IEnumerable<ValteFenRecord> records, ILogger log, bool SearchSubCategory = true)
    {
        string[] categoriesToSearch = { "Body", "Pep", "Paint" };

        return records.GetRecordsForTableUsingBestCategory(log, SearchSubCategory, categoriesToSearch);
    }

    internal static ValteFenRecord[] GetRecordsForTableUsingBestCategory(this IEnumerable<ValteFenRecord> records, ILogger log, bool SearchSubCategory = true, params string[] categoriesToSearch)
    {
        var table = records.AsQueryable();

        if (SearchSubCategory)
        {
            table = table.Where(x => categoriesToSearch.Contains(x.SubCategory, StringComparer.OrdinalIgnoreCase));
        }
        else
        {
            table = table.Where(x => categoriesToSearch.Contains(x.Category, StringComparer.OrdinalIgnoreCase));
        }

        // Groups are ordered by total descending, then by name, and the first group wins; for
        // example, totals Body 120, Pep 300 and Paint 300 pick Paint, because it sorts before Pep.
        // Grouping uses the exact key, so values that differ only in case form separate groups.
        var sumByCategory = table.GroupBy(x => SearchSubCategory ? x.SubCategory : x.Category).OrderByDescending(x => x.Sum(y => y.RegionInventoryTotal)).ThenBy(x => x.Key).Select(x => new { cat = x.Key, InventoryTotal = x.Sum(y => y.RegionInventoryTotal), Records = x.ToArray() }).ToArray();

        var realCategories = sumByCategory.Select(x => $"{x.cat}:{x.InventoryTotal}").StringJoin(";");

        if (!sumByCategory.Any())
        {
            // Also reached when categoriesToSearch is empty, since nothing can match.
            log.Error("CONTOSO!? Can't create summary because there are no records with any {categories} SubCategory", categoriesToSearch);
            return Array.Empty<ValteFenRecord>();
        }
        var top = sumByCategory.First();

        log.Information("Creating Table Using: {SubCategory} based on RegionInventoryTotals:{totals}", top.cat, realCategories);
        return top.Records;
    }
}

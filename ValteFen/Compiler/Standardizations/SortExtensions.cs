/*
 * Extension methods that apply per-category ordering rules to ValteFen records, matching the
 * category or subcategory name exactly and falling back to description order for any other name.
 */
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations;

public static class SortExtensions
{
    /// <summary>
    /// Only adds tie-break keys to an already ordered sequence, so the caller's earlier keys still
    /// win. Null totals count as zero, so in the descending keys a row with no sales ranks with
    /// zero-sales rows.
    /// </summary>
    public static IOrderedEnumerable<ValteFenRecord> OrderRowsUsingCustomSubcategoryLogic(this IOrderedEnumerable<ValteFenRecord> valteFens, string subCategory)
    {
        return subCategory switch
        {
            "Paint" or "Trim" => valteFens
                .ThenByDescending(x => x.MarketAreaSalesTotal ?? 0)
                .ThenByDescending(x => x.RegionSalesTotal ?? 0)
                .ThenBy(x => x.SubCategoryDescription),
            "Pep" => valteFens.ThenBy(x => x.SubCategoryCode),
            "Options" => valteFens.ThenByDescending(x => x.MarketAreaInventoryTotal ?? 0)
                .ThenByDescending(x => x.MarketAreaSalesTotal ?? 0)
                .ThenByDescending(x => x.RegionInventoryTotal ?? 0)
                .ThenByDescending(x => x.RegionSalesTotal ?? 0)
                .ThenBy(x => x.SubCategoryCode),
            _ => valteFens.ThenBy(x => x.SubCategoryDescription)
        };
    }

    /// <summary>
    /// Starts a fresh ordering. Pep and BodyPep both order by code, and Paint puts the highest
    /// TargetMix first.
    /// </summary>
    public static IEnumerable<ValteFenRecord> OrderUsingCustomSummaryLogic(this IEnumerable<ValteFenRecord> valteFens, string categoryName)
    {
        return categoryName switch
        {
            "Paint" => valteFens.OrderByDescending(x => x.TargetMix).ThenBy(x => x.CategoryCode),
            "Pep" => valteFens.OrderBy(x => x.CategoryCode),
            "BodyPep" => valteFens.OrderBy(x => x.CategoryCode),
            _ => valteFens.OrderBy(x => x.CategoryDescription)
        };
    }
}

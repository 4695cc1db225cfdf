/*
 * Narrows one vehicle's records to those its specialty configuration selects. The configuration is
 * found by comparing SpecialtyVehicleName with the first record's VehicleName only. If the records
 * are empty or no configuration matches, the input comes back unchanged. A first pass drops rows
 * of the configured category whose code is not listed. A second pass collects, from the surviving
 * detail rows, the subcategory codes actually in use and filters each of those subcategories the
 * same way.
 */
using ValteFen.Compiler.Data;
using Precision.Common;
using Serilog;

namespace ValteFen.Compiler.Fabrication;

public static class FabricateVehicleSpecialty
{
    public static ValteFenRecord[] RemoveNonSpecialtyRecords(this ValteFenRecord[] records, DealerVehicle vehicle)
    {
        if (records.None())
        {
            return records;
        }

        var config = vehicle.SpecialtyConfigs?.FirstOrDefault(x => x.SpecialtyVehicleName == records.First().VehicleName);
        if (config == null)
        {
            return records;
        }

        Log.Information("Removing non-specialty records for {SpecialtyName}", config.SpecialtyName);

        records = RemoveUnusedSecondaryCategories(
            SelectedSpecialtyCategories(records.ToArray(), config.Category, config.CategoryCodes),
            config);

        return records;
    }

    /// <summary>
    /// Drops rows whose category or subcategory equals the given category but whose code is not one
    /// of the comma-separated codes.
    /// </summary>
    public static ValteFenRecord[] SelectedSpecialtyCategories(ValteFenRecord[] records, string category, string codes)
    {
        var codeList = codes?.Split(',');
        // Example: with codes "A,B", a row whose Category equals category and whose CategoryCode
        // is "C" falls here and is dropped.
        var outsideCategory = records
            .Where(x => x.Category == category)
            .Where(x => !codeList.Contains(x.CategoryCode))
            .ToArray();

        // Subcategory rows are checked against SubCategoryCode rather than CategoryCode.
        var outsideSubCategory = records
            .Where(x => x.SubCategory == category)
            .Where(x => !codeList.Contains(x.SubCategoryCode))
            .ToArray();

        var unselected = outsideCategory
            .Union(outsideSubCategory);

        // Except is a set operation, so records that compare equal appear only once in the result.
        return records
            .Except(unselected)
            .ToArray();
    }

    private static ValteFenRecord[] RemoveUnusedSecondaryCategories(ValteFenRecord[] records, VehicleSpecialtyConfig config)
    {
        var selectedCodes = config.CategoryCodes?.Split(',');
        // The groups are materialised before the loop, so reassigning records inside it does not
        // change which groups are visited.
        foreach (var group in records
            .ToArray()
            .Where(x =>
                x.CategoryCode.IsNotNullOrWhiteSpace() &&
                x.SubCategory is not ("Paint" or "Trim" or "Options") &&
                x.SummaryOrDetail == "Detail" &&
                selectedCodes.Contains(x.CategoryCode))
            .GroupBy(x => x.SubCategory)
            .Select(x => new { Category = x.Key, Codes = x.Select(x => x.SubCategoryCode).Distinct().StringJoin(",") })
            .ToArray())
        {
            // Example: selected detail rows in SubCategory "Engine" that use codes E1 and E2
            // remove every Engine-category or Engine-subcategory row with any other code.
            records = SelectedSpecialtyCategories(records, group.Category, group.Codes);
        }

        return records;
    }
}

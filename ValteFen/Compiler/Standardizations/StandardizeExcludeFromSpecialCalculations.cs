/*
 * Tags each record whose category or subcategory description contains "N/A" with the ExcSpecCalc
 * attribute, using a case-sensitive match. It is ordered to run after FabricateCombined and before
 * PerformCalculations.
 */
using System.Linq;
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations;

public class StandardizeExcludeFromSpecialCalculations : IStandardization, IJournalAware
{
    public string[] MustRunBefore => ["PerformCalculations"];
    public string[] MustRunAfter => ["FabricateCombined"];

    public ValteFenRecord[] Standardize(ValteFenRecord[] data)
    {
        foreach (var record in data)
        {
            if (record.CategoryDescription.Contains("N/A") || record.SubCategoryDescription.Contains("N/A"))
            {
                record.AppendAttribute("ExcSpecCalc");
            }
        }
        return data;
    }
}

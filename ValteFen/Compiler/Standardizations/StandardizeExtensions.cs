/*
 * Sets CategoryDescription to empty on Pep and BodyPep records whose description equals their
 * CategoryCode, then returns the same array; for example, code X1 with description X1 ends with
 * code X1 and an empty description.
 */
using ValteFen.Compiler.Data;

using Precision.Common;

namespace ValteFen.Compiler.Standardizations;

public static class StandardizeExtensions
{
    public static ValteFenRecord[] RemoveCategoryDescriptions(this ValteFenRecord[] records)
    {
        _ = records.Where(x => x.Category is "Pep" or "BodyPep" && x.CategoryCode == x.CategoryDescription)
                  .ToArray()
                  .ForEach(x =>
                  {
                      // Special situation, make it "no description"
                      x.CategoryDescription = string.Empty;
                  })
                  .ToArray();

        return records;
    }
}

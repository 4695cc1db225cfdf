/*
 * Builds calculators for one period's records in two passes. Non-option records with a family
 * segment index of zero or more are grouped by that index together with their segment and
 * subcategory, and each group gets a StandardCalculator whose inputs come from its first record.
 * Option records that have a category code are grouped by segment, code and calculator inputs, and
 * each group gets an OptionsCalculator tied to a matching summary record.
 */
using ValteFens;
using ValteFens.Shared;
using Precision.Common;
using System.Linq;

namespace Posh.ValteFens
{
    public static class ValteFenCalculatorFactory
    {
        public static void CreateNonOptionsCalculator(IValteFen[] valteFens)
        {
            var nonOptions = valteFens.Where(x => x.FamilySegmentTotalIndex > -1 && x.SubCategory != ValteFenCategories.Options);

            var valteFenGroups = nonOptions.GroupBy(x => (x.FamilySegmentTotalIndex, x.FamilySegment + x.SubCategory)).ToArray();

            foreach (var ftGroup in valteFenGroups)
            {
                // GroupBy never yields an empty group, so a first record is always present here.
                var inputs = ValteFenInputSettings.GetCalculatorInputs(ftGroup.FirstOrDefault());
                _ = new StandardCalculator(ftGroup.ToArray(), inputs);
            }
        }

        public static void CreateOptionsCalculator(IValteFen[] valteFens)
        {
            var options = valteFens.Where(x => x.SubCategory == ValteFenCategories.Options && x.CategoryCode.IsNotNullOrEmpty());
            var categoryGroups = options.GroupBy(x => (x.FamilySegment, x.CategoryCode, optionInputs: ValteFenInputSettings.GetCalculatorInputs(x))).ToArray();
            for (int i = 0; i < categoryGroups.Length; i++)
            {
                var catGroup = categoryGroups[i];
                var ftGroup = catGroup.ToArray();

                // Looks up the summary of the segment's period and category by code, so each segment
                // uses its own totals.
                var summary = valteFens.Where(x => x.DataFormatLevel == ValteFenFormats.Summary && x.Period == ftGroup[0].Period && x.Category == ftGroup[0].Category && x.CategoryCode == catGroup.Key.CategoryCode).FirstOrDefault();
                if (summary == null)
                {
                    // When no summary matches, a new record is passed instead, so
                    // OptionsCalculator always receives a non-null parent.
                    summary = new global::ValteFen.Compiler.Data.ValteFenRecord();
                }

                _ = new OptionsCalculator(ftGroup, summary, catGroup.Key.optionInputs);
            }
        }
    }
}

/*
 * Sets each record's Family and FamilySegment keys by joining period, summaryOrDetail and category
 * with "+". The pipeline step is declared to run after the category-name, mislabel, concep code
 * and IYST steps. It hands the records to the extension methods, which update each one in place
 * and return them as an array.
 */
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeFamilyFields : IStandardization, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();
        public string[] MustRunAfter => new[]
        {
            nameof(StandardizeCategoryNames),
            nameof(StandardizeCategoriesMislabled),
            nameof(StandardizeSetConcepCodes),
            nameof(StandardizeIYST)
        };

        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            return data.SetFamilyFields().ToArray();
        }
    }

    public static class StandardizeFamilyExtensions
    {
        public static ValteFenRecord[] SetFamilyFields(this IEnumerable<ValteFenRecord> data)
        {
            // Materialises the input once, so the records updated by ForEach are the ones returned
            // even when the source is a lazy query.
            var records = data.ToArray();
            records.ForEach(x => SetFamilyFields(x));
            return records;
        }

        public static ValteFenRecord SetFamilyFields(this ValteFenRecord ft)
        {
            // Family is "period+summaryOrDetail+category"; Detail rows also add "+categoryCode" to
            // their segment, e.g. "Current+Detail+Body+AB1".
            ft.Family = ft.GetFamily();

            switch (ft.SummaryOrDetail)

            {
                case "Totals":
                case "Summary":
                    ft.FamilySegment = ft.Family;
                    break;
                case "Detail":
                    // This matches GetFamilySegment for the same values; a null CategoryCode
                    // leaves a trailing "+".
                    ft.FamilySegment = ft.GetFamily() + "+" + ft.CategoryCode;
                    break;
                default:
                    // Any SummaryOrDetail value other than Totals, Summary or Detail stops the
                    // whole run.
                    throw new ArgumentOutOfRangeException("SummaryOrDetail", ft.SummaryOrDetail, "Missing SummaryOrDetailValues");
            }

            return ft;
        }

        public static string GetFamily(this ValteFenRecord f) =>
           GetFamily(f.Period, f.SummaryOrDetail, f.Category);

        /// <summary>
        /// Builds a Detail-style segment key from loose values, without needing a record.
        /// </summary>
        public static string GetFamilySegment(string period, string summaryOrDetail, string category, string categoryCode) =>
          GetFamily(period, summaryOrDetail, category) + "+" + categoryCode;

        /// <summary>
        /// Null parts interpolate as empty text, so a null category gives "Current+Summary+".
        /// </summary>
        private static string GetFamily(string period, string summaryOrDetail, string category) =>
           $"{period}+{summaryOrDetail}+{category}";
    }
}

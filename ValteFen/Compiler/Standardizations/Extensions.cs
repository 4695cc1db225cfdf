/*
 * Pairs each record with an order-guide entry, first narrowing the guide by sub-category code and
 * then matching on category code, with looser forms of the category code tried when the exact one
 * misses. The extension builds the wrappers and fills in their entries. The wrapper then reads the
 * colour and sort values from its entry, falling back to the record's own colour or a fixed key
 * when it has none.
 */
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public static class Extensions
    {
        public static ValteFenCustomOrderGuide[] JoinWithCustomOrderGuideUsingSubCategory(this ValteFenRecord[] valteFens,
           CustomOrderGuide[] orderGuides)
        {
            // Wrappers are made for every record up front, so skipped records still come back,
            // just with a null entry.
            var joined = valteFens.FromEach(x => new ValteFenCustomOrderGuide(x)).ToArray();


            foreach (var item in joined)
            {
                CustomOrderGuide? found = null;
                var f = item.ValteFen;
                if (f.CategoryCode.IsNullOrEmpty()
                   || ((f.SubCategoryCode.IsNullOrEmpty() && f.SummaryOrDetail == "Detail")))
                {
                    continue;
                }

                var subFiltered = orderGuides.Where(x => x.SubCategoryCode.Equals(f.SubCategoryCode, StringComparison.OrdinalIgnoreCase)).ToArray();

                found = subFiltered.FirstOrDefault(og => f.CategoryCode.Equals(og.CategoryCode, StringComparison.OrdinalIgnoreCase));

                // The fallbacks search only within the sub-category matches. First comes the part
                // after the last '-' ("AB-12" tries "12"), then the part before the first '.'
                // ("X7.2" tries "X7").
                if (found == null && f.CategoryCode.Contains('-'))
                {
                    var pep = f.CategoryCode.Split('-').Last();
                    found = subFiltered.FirstOrDefault(og => pep.Equals(og.CategoryCode, StringComparison.OrdinalIgnoreCase));
                }

                if (found == null && f.CategoryCode.Contains('.'))
                {
                    var body = f.CategoryCode.Split('.').First();
                    found = subFiltered.FirstOrDefault(og => body.Equals(og.CategoryCode, StringComparison.OrdinalIgnoreCase));
                }

                item.OrderGuideEntry = found;
            }

            return joined;
        }
    }

    public class ValteFenCustomOrderGuide
    {
        public const string SortEnd = "zzz";
        public readonly ValteFenRecord ValteFen;
        public CustomOrderGuide? OrderGuideEntry;
        public string Sort => OrderGuideEntry?.Sort ?? SortEnd;

        public string HtmlColor => OrderGuideEntry?.HTMLColor ?? ValteFen.CustomRowColor;
        public ValteFenCustomOrderGuide(ValteFenRecord f)
        {
            ValteFen = f;
        }
    }
}

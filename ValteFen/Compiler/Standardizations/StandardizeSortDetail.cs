/*
 * Sets four positions in each detail record's Sorts: category order looked up by SubCategory, a
 * custom order guide value joined on subcategory, an upper bound that numbers family segments, and
 * a lower bound that numbers rows within each family segment and subcategory. Standardize calls
 * them in that order. The lower bound orders rows by Sorts.ToString(), so it depends on the
 * positions set before it.
 */
using Precision.Common;
using System.Linq;
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeSortDetail : IStandardization, IJournalAware
    {
        private readonly ValteFenCategorySort[] _sortBy;
        private readonly CustomOrderGuide[] _customOrderGuide;

        public string[] MustRunBefore => new string[] { };
        public string[] MustRunAfter => new string[] { };

        public StandardizeSortDetail(CustomOrderGuide[] og, ValteFenCategorySort[] sorts)
        {
            // Guide entries without a SubCategoryCode are dropped once here, so the join never
            // uses them.
            _customOrderGuide = og.Where(x => x.SubCategoryCode.IsNotNullOrEmpty()).ToArray();
            _sortBy = sorts;
        }

        public ValteFenRecord[] Standardize(ValteFenRecord[] valteFens)
        {
            AddCategorySort(valteFens);
            AddCustomSort(valteFens);
            AddUpperboundSort(valteFens);
            AddLowerboundSort(valteFens);
            return valteFens;
        }

        public void AddCategorySort(ValteFenRecord[] valteFens)
        {
            foreach (var group in valteFens.GroupBy(x => x.SubCategory))
            {
                string catSort = _sortBy.GetDetailSort(group.Key);
                group.ForEach(x =>
                {
                    x.Sorts.Set(Sorting.Position.CategorySort, catSort);
                });
            }
        }

        public void AddCustomSort(ValteFenRecord[] valteFens)
        {
            valteFens.JoinWithCustomOrderGuideUsingSubCategory(_customOrderGuide)
                .Where(x => x.ValteFen.SubCategory != "Paint" && x.ValteFen.SubCategory != "Trim")
                .ForEach(ft =>
                {
                    ft.ValteFen.Sorts.Set(Sorting.Position.CustomSort, ft.Sort);
                });
        }

        public static void AddUpperboundSort(ValteFenRecord[] detailRecords)
        {
            // The first record of each FamilySegment stands for that segment, and these are
            // grouped by Category in first-seen order. Each group is ordered with
            // OrderUsingCustomSummaryLogic, and one index runs across all groups, so segments of
            // the second category continue the numbering of the first.
            var familySort = detailRecords.GroupBy(x => x.FamilySegment)
                .Select(x => x.First())
                .GroupBy(x => x.Category)
                .SelectMany(x => x.OrderUsingCustomSummaryLogic(x.Key))
                .Select((x, index) => new
                {
                    index,
                    ft = x
                })
                .ToArray();

            foreach (var group in detailRecords
                .GroupBy(x => x.FamilySegment)
                .ToArray())
            {
                var toFill = group.ToArray();
                string key = group.Key;

                // Every segment key appears in familySort because it was built from the same
                // records, so First finds a match.
                int index = familySort.First(x => x.ft.FamilySegment == key).index;

                toFill.ForEach(x =>
                {
                    // The three-digit padding (7 becomes "007") keeps string order equal to
                    // numeric order up to 999.
                    x.Sorts.Set(Sorting.Position.Upperbound, $"{index:000}");
                });
            }
        }

        public static void AddLowerboundSort(ValteFenRecord[] valteFenRecords)
        {
            foreach (var group in valteFenRecords.GroupBy(x => new { x.FamilySegment, x.SubCategory }))
            {
                // Rows are first ordered by their current sort string and then passed through the
                // subcategory-specific ordering before being numbered from zero.
                group
                    .ToArray()
                    .OrderBy(x => x.Sorts.ToString())
                    .OrderRowsUsingCustomSubcategoryLogic(group.Key.SubCategory)
                    .Select((x, index) => new
                    {
                        index,
                        ft = x
                    })
                    .ForEach(x =>
                    {
                        x.ft.Sorts.Set(Sorting.Position.Lowerbound, $"{x.index:000}");
                    })
                    .Consume();
            }
        }
    }
}

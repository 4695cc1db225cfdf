/*
 * Builds each record's CustomSort string by sending records to the summary or detail sorter and
 * then writing out Sorts.ToString(). Before any sorter runs, each record's Sorts is replaced with
 * the result of its Copy(). Records are grouped by SummaryOrDetail, and only the key "Summary"
 * goes to the summary sorter.
 */
using System.Linq;
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeSortBroker : IStandardization, IJournalAware
    {
        readonly StandardizeSortDetail _detailSorter;
        readonly StandardizeSortSummary _summarySorter;
        public string[] MustRunBefore => new string[] { };
        public string[] MustRunAfter => new string[] { "StandardizeSetConcepCodes" };

        public StandardizeSortBroker(StandardizeSortDetail detailSorter, StandardizeSortSummary summarySorter)
        {
            _detailSorter = detailSorter;
            _summarySorter = summarySorter;
        }

        public ValteFenRecord[] Standardize(ValteFenRecord[] valteFens)
        {
            valteFens.ForEach(x =>
            {
                x.Sorts = x.Sorts.Copy();
            });

            // Any key other than "Summary", null included, goes to the detail sorter; each sorter
            // gets its group as a separate array but changes the same record objects.
            foreach (var group in valteFens.GroupBy(x => x.SummaryOrDetail))
            {
                if (group.Key == "Summary")
                {
                    _summarySorter.Standardize(group.ToArray());
                }
                else
                {
                    _detailSorter.Standardize(group.ToArray());
                }
            }

            return valteFens.ForEach(x =>
            {
                // This runs after both sorters, so CustomSort reflects every position they set.
                x.CustomSort = x.Sorts.ToString();
            }).ToArray();
        }
    }
}

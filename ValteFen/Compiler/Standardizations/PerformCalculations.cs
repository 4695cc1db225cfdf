/*
 * Runs the calculator factory once per period, so grouping and summary lookups only see records
 * from that period. Non-option calculators are built before option calculators, and the same array
 * is returned with no records added or removed.
 */
using System.Linq;
using ValteFen.Compiler.Data;
using Posh.ValteFens;

namespace ValteFen.Compiler.Standardizations;

public class PerformCalculations : IStandardization, IJournalAware
{
    public string[] MustRunBefore => [];

    public string[] MustRunAfter => ["StandardizeExcludeFromSpecialCalculations", "StandardizeFamilySegmentIndex"];

    public ValteFenRecord[] Standardize(ValteFenRecord[] valteFens)
    {
        var groupsByPeriod = valteFens.GroupBy(x => x.Period);

        foreach (var group in groupsByPeriod)
        {
            var fts = group.ToArray();
            ValteFenCalculatorFactory.CreateNonOptionsCalculator(fts);
            fts = group.ToArray();
            ValteFenCalculatorFactory.CreateOptionsCalculator(fts);
        }


        return valteFens;
    }
}

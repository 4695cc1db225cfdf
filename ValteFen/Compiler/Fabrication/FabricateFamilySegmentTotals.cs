/*
 * Computes inventory and sales totals per family segment from Summary and Totals records and adds
 * them to the shared journal; the input records are returned unchanged. Summary totals group by
 * family and period and skip the configured body codes. Detail totals group by period, category
 * and category code, skip Paint and records without a code, and take their segment name from
 * GetFamilySegment. The combined list then gets sequential IDs, and the first record's dealer ID
 * and vehicle name are written onto every total.
 */
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;
using Precision.Common;
using Serilog;
using System.Linq;

namespace ValteFen.Compiler.Fabrication;

public class FabricateFamilySegmentTotals : IFabricator, IJournalAware
{
    private readonly ILogger log;
    private readonly string[] _bodyCodesToIgnore;
    private readonly Journal _journal;
    public string[] MustRunBefore => Array.Empty<string>();
    public string[] MustRunAfter => new[] { "FabricateBodyPep", "FabricateSummaryBody" };

    public FabricateFamilySegmentTotals(CodesToExcludeFromBodySummary_Region bodyCodesToIgnore, Journal journal)
    {
        this.log = Log.ForContext("SourceContext", "FabricateFamilySegmentTotals");
        _bodyCodesToIgnore = bodyCodesToIgnore.BodyCodes.ToArray();
        _journal = journal;
    }

    public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
    {
        var totals = CreateFamilyGroupTotals(records);
        // The totals reach the rest of the program only through the journal, because this method
        // passes its input straight through.
        _journal.FamilyTotals.AddRange(totals);

        return records;
    }

    public ValteFen_FamilySegmentTotal[] CreateFamilyGroupTotals(ValteFenRecord[] records)
    {
        if(records.None())
        {
            return Array.Empty<ValteFen_FamilySegmentTotal>();
        }

        // Every total is stamped with the first record's dealer and vehicle name.
        var dealerId = records.First().DealerID;
        var vehicleName = records.First().VehicleName;

        var summaries = records.Where(x => x.SummaryOrDetail == "Summary" ||
            x.SummaryOrDetail == "Totals").ToArray();

        var summaryTotals = CreateSummaryTotals(summaries, _bodyCodesToIgnore);
        // Detail totals are built from the same Summary and Totals set, not from Detail records.
        var detailsTotal = CreateDetailTotals(summaries).ToArray();

        var all = new List<ValteFen_FamilySegmentTotal>();
        all.AddRange(summaryTotals);
        all.AddRange(detailsTotal);

        return SetSegmentTotalIDs(all, dealerId, vehicleName);
    }


    /// <summary>
    /// Mutates the totals in place, numbering them from 0 in FamilySegment order. The returned
    /// array keeps the input order. For example, segments "B" then "A" give A=0 and B=1, returned
    /// as [B, A].
    /// </summary>
    public static ValteFen_FamilySegmentTotal[] SetSegmentTotalIDs(IReadOnlyList<ValteFen_FamilySegmentTotal> totals, int dealerID, string vehicleName)
    {
        short nextSegmentID = 0;
        foreach(var total in totals.OrderBy(x => x.FamilySegment))
        {
            total.SegmentTotalID = nextSegmentID++;
            total.DealerID = (short)dealerID;
            total.VehicleName = vehicleName;
        }

        return totals.ToArray();
    }

    /// <summary>
    /// The exclusion test is an exact, case-insensitive match on CategoryCode. Null amounts count
    /// as zero, and dealer inventory adds in-transit units to on-hand volume. For example, records
    /// with (5 on hand, 2 in transit) and (3, null) give a DealerInventoryTotal of 10.
    /// </summary>
    public static ValteFen_FamilySegmentTotal[] CreateSummaryTotals(
        IEnumerable<ValteFenRecord> summaryValteFens,
        string[] summaryExclusions)
    {
        // When called through CreateFamilyGroupTotals, the temporary SegmentTotalID is later
        // overwritten by SetSegmentTotalIDs.
        return summaryValteFens
                .Where(x => !summaryExclusions.Contains(x.CategoryCode, StringComparer.OrdinalIgnoreCase))
                .GroupBy(x => (x.Family, x.Period)).Select((d, i) => new ValteFen_FamilySegmentTotal
                {
                    SegmentTotalID = (short)d.First().FamilySegmentTotalIndex, // temp store the index here so it will be g2g when changing totals to summarys
                    Period = d.Key.Period,
                    FamilySegment = d.Key.Family,

                    DealerInventoryTotal = (short)d.Sum(y => y.DealerInventoryVolume.GetValueOrDefault()
                            + y.DealerInventoryInTransit.GetValueOrDefault()),
                    DealerSalesTotal = (short)d.Sum(y => y.DealerSalesTotal.GetValueOrDefault()),

                    MarketInventoryTotal = (short)d.Sum(y => y.MarketAreaInventoryTotal.GetValueOrDefault()),
                    MarketSalesTotal = (short)d.Sum(y => y.MarketAreaSalesTotal.GetValueOrDefault()),

                    RegionInventoryTotal = (short)d.Sum(y => y.RegionInventoryTotal.GetValueOrDefault()),
                    RegionSalesTotal = (short)d.Sum(y => y.RegionSalesTotal.GetValueOrDefault())

                }).ToArray();

    }

    /// <summary>
    /// The "Paint" comparison is case-sensitive. The sums follow the same null-as-zero and
    /// on-hand-plus-in-transit rules as the summary totals.
    /// </summary>
    public static ValteFen_FamilySegmentTotal[] CreateDetailTotals(IEnumerable<ValteFenRecord> summaryValteFens)
    {
        return summaryValteFens
                .Where(x => x.Category != "Paint" && x.CategoryCode.IsNotNullOrEmpty())
                .GroupBy(x => (x.Period, x.Category, x.CategoryCode)).Select(x => new ValteFen_FamilySegmentTotal
                {
                    Period = x.Key.Period,
                    FamilySegment = StandardizeFamilyExtensions.GetFamilySegment(x.Key.Period, "Detail", x.Key.Category, x.Key.CategoryCode),

                    DealerInventoryTotal = (short)x.Sum(y => y.DealerInventoryVolume.GetValueOrDefault()
                            + y.DealerInventoryInTransit.GetValueOrDefault()),
                    DealerSalesTotal = (short)x.Sum(y => y.DealerSalesTotal.GetValueOrDefault()),

                    MarketInventoryTotal = (short)x.Sum(y => y.MarketAreaInventoryTotal.GetValueOrDefault()),
                    MarketSalesTotal = (short)x.Sum(y => y.MarketAreaSalesTotal.GetValueOrDefault()),

                    RegionInventoryTotal = (short)x.Sum(y => y.RegionInventoryTotal.GetValueOrDefault()),
                    RegionSalesTotal = (short)x.Sum(y => y.RegionSalesTotal.GetValueOrDefault())

                }).ToArray();
    }

}

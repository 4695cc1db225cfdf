/*
 * When the input holds both a Previous and a Current period, merges them into Combined-period
 * records. Rows are grouped on their category and subcategory fields and aggregated, with each row
 * noting which periods fed it. They are then stamped Combined and given family fields and
 * fingerprints. After that, Options rows get their mix ratios recomputed from per-category-code
 * totals, and BodyPep rows get the fake flag if any input BodyPep record had it. MustRunAfter
 * makes this run after FabricateBodyPep and three standardizations.
 */
using ValteFen.Compiler.Constants;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;
using Precision.Common;
using Serilog;
using Serilog.Context;

namespace ValteFen.Compiler.Fabrication;

public class FabricateCombined : IFabricator, IJournalAware
{
    readonly ILogger log = Log.ForContext("SourceContext", "FabricateCombined");

    public string[] MustRunBefore => Array.Empty<string>();
    public string[] MustRunAfter => new string[]
    {
        nameof(FabricateBodyPep),
        nameof(StandardizeFamilyFields),
        nameof(StandardizeSetConcepCodes),
        nameof(StandardizeIYST)
    };

    public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
    {
        if (records == null || records.Length == 0)
        {
            return Array.Empty<ValteFenRecord>();
        }
        // Both periods must be present; one period alone leads to the warning below.
        if (records.Any(x => x.Period == nameof(Enums.TimePeriod.Previous))
            && records.Any(x => x.Period == nameof(Enums.TimePeriod.Current)))
        {
            var combinedRecords = ConfigureForCombined(records)
                .SetAlterValteFenFunction(SetCombinedUsingPeriodsValue)
                .Aggregate()
                .Select(x => x with
                {
                    //mark as combined
                    Period = nameof(Enums.TimePeriod.Combined),
                    //we can't aggregate and figure out the pre and cur column anymore so null these out
                    RawSubCategoryDescription = null,
                    RawCategoryDescription = null,
                }).ToArray()
                .SetFamilyFields()
                .SetFingerprint()
                .ToArray();
            // These two steps change the combined records in place, so they run on the final array
            // just before it is returned.
            FixOptionMixes(combinedRecords);
            SetBodyPepIsFake(records, combinedRecords);
            return combinedRecords;
        }
        log.Warning("Cannot fabricate combined records because we are missing either current or previous");
        // The caller receives the input records themselves here, not an empty array.
        return records;
    }

    /// <summary>
    /// The totals key leaves out the subcategory description and code, so rows that differ only in
    /// those share one total.
    /// </summary>
    internal CombineActions.ActionsBuilder ConfigureForCombined(ValteFenRecord[] valteFens)
    {
        return valteFens.Configure()
            .SetGroupRecordsByFunction(x => x.Category + x.SubCategory + x.CategoryDescription + x.CategoryCode + x.SubCategoryDescription + x.SubCategoryCode)
            .SetTotalsGroupByFunction(x => x.Category + x.CategoryDescription + x.CategoryCode + x.SubCategory)
            .SetJoinTotalsOnFunction(x => x.Category + x.CategoryDescription + x.CategoryCode + x.SubCategory);
    }

    /// <summary>
    /// Called for each aggregated row with the source rows it came from, and it mutates and returns
    /// that same row. For example, from = [Previous, Current, Current] has two distinct periods and
    /// gives Both. With a single period it checks Previous, then Current; any other single period
    /// leaves the field unchanged.
    /// </summary>
    public static ValteFenRecord SetCombinedUsingPeriodsValue(ValteFenRecord row, ValteFenRecord[] from)
    {
        var origPeriods = from.Select(x => x.Period).Distinct().ToArray();
        if (origPeriods.Length == 2)
        {
            row.CombinedUsingPeriods = (byte)CombinedUsingPeriods.Both;
        }
        // because the header sometimes isn't correctly post processed, we just have to use the presence of previous or current
        else if (origPeriods.Contains(nameof(Enums.TimePeriod.Previous)))
        {
            row.CombinedUsingPeriods = (byte)CombinedUsingPeriods.Previous;
        }
        else if (origPeriods.Contains(nameof(Enums.TimePeriod.Current)))
        {
            row.CombinedUsingPeriods = (byte)CombinedUsingPeriods.Current;
        }
        return row;
    }

    public void FixOptionMixes(ValteFenRecord[] valteFens)
    {
        // Totals are computed per CategoryCode from the records
        // GetRecordsForTableUsingBestCategory picks. Dealer inventory adds volume and in-transit,
        // with nulls counted as zero. The market and region sums skip null values, so .Value reads
        // 0 when every value is null.
        var marketMixTotals = valteFens.GetRecordsForTableUsingBestCategory(log, true).GroupBy(x => x.CategoryCode).Select(x => new ValteFen_FamilySegmentTotal()
        {
            FamilySegment = x.Key,
            DealerInventoryTotal = (short)x.Sum(y => y.DealerInventoryVolume.GetValueOrDefault() + y.DealerInventoryInTransit.GetValueOrDefault()),
            DealerSalesTotal = (short)x.Sum(y => y.DealerSalesTotal.GetValueOrDefault()),
            MarketInventoryTotal = (short)x.Sum(y => y.MarketAreaInventoryTotal).Value,
            MarketSalesTotal = (short)x.Sum(y => y.MarketAreaSalesTotal).Value,
            RegionInventoryTotal = (short)x.Sum(y => y.RegionInventoryTotal).Value,
            RegionSalesTotal = (short)x.Sum(y => y.RegionSalesTotal).Value,
        }).ToArray();

        // This is an inner join of Options rows on their CategoryCode against the totals' key.
        // Options rows with no matching total keep their existing mixes.
        foreach (var row in valteFens.Where(x => x.SubCategory == "Options")
            .Join(marketMixTotals, 
                f => f.CategoryCode, 
                t => t.FamilySegment,
               (f, t) => new { valteFen = f, total = t })
            .ToArray())
        {
            //caclulate the mixes
            if (row.total.DealerSalesTotal != 0)
            {
                // For example, a row with 3 dealer sales against a total of 12 gives a mix of
                // 0.25. A zero total leaves the mix as it was.
                row.valteFen.DealerSalesMix = row.valteFen.DealerSalesTotal / (decimal)row.total.DealerSalesTotal;
            }
            // IsNotNullOrZero skips null or zero totals, so no division by zero occurs and those
            // mixes are left unchanged.
            if (row.total.MarketInventoryTotal.IsNotNullOrZero())
            {
                row.valteFen.MarketAreaInventoryMix = row.valteFen.MarketAreaInventoryTotal / (decimal)row.total.MarketInventoryTotal;
            }
            if (row.total.MarketSalesTotal.IsNotNullOrZero())
            {
                row.valteFen.MarketAreaSalesMix = row.valteFen.MarketAreaSalesTotal / (decimal)row.total.MarketSalesTotal;
            }
            if (row.total.RegionInventoryTotal.IsNotNullOrZero())
            {
                row.valteFen.RegionInventoryMix = row.valteFen.RegionInventoryTotal / (decimal)row.total.RegionInventoryTotal;
            }
            if (row.total.RegionSalesTotal.IsNotNullOrZero())
            {
                row.valteFen.RegionSalesMix = row.valteFen.RegionSalesTotal / (decimal)row.total.RegionSalesTotal;
            }
        }
    }

    /// <summary>
    /// If either the body or bodyPep had a fake record then the fake flag is attached to the combined.
    /// The combined won't contain enough info to recreate the fake flag in the UI calc, but it will know which build
    /// had the fake.
    /// </summary>
    /// <param name="valteFens"></param>
    /// <param name="combined"></param>
    public void SetBodyPepIsFake(ValteFenRecord[] valteFens, ValteFenRecord[] combined)
    {
        // The check spans all input BodyPep records, so a single fake input marks every combined
        // BodyPep row.
        if (valteFens.Where(x => x.Category == nameof(ValteFenCategory.BodyPep) && x.HasAttribute(Attributes.IsFake)).Any())
        {
            combined.Where(x => x.Category == nameof(ValteFenCategory.BodyPep)).ForEach(a => a.AppendAttribute(Attributes.IsFake));
        }
    }
}

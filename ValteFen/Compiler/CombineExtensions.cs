/*
 * Merges ValteFenRecord rows into summary rows. Aggregate splits a CombineActions' records with
 * its chunking function and combines each chunk on its own, keeping results in chunk order. Inside
 * CombineValteFens, records are grouped by one key while category totals are summed by a second
 * key; the two are matched on a third key so each group can compute its share of the total. Each
 * matched group becomes one record copied from its first member, with summed volumes and weighted
 * averages, then passes through the alter delegate and SetFamilyFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Helpers;
using ValteFen.Compiler.Standardizations;

namespace ValteFen.Compiler
{
    internal static class CombineExtensions
    {
        public static CombineActions.ActionsBuilder Configure(this IEnumerable<ValteFenRecord> valteFens)
        {
            return new CombineActions.ActionsBuilder().With(valteFens);
        }

        /// <summary>
        /// Groups by category and subcategory text joined together, sums totals per category and
        /// joins on category, so each subcategory's mix fields are its share of its own category.
        /// </summary>
        public static CombineActions ConfigureForPowertrainSummary(this IEnumerable<ValteFenRecord> valteFens)
        {
            return valteFens.Configure()
                .SetGroupRecordsByFunction(x => x.CategoryDescription + x.SubCategoryDescription)
                .SetTotalsGroupByFunction(x => x.CategoryDescription)
                .SetJoinTotalsOnFunction(x => x.CategoryDescription)
                .Build();
        }

        public static ValteFenRecord[] Aggregate(this CombineActions actions)
        {
            var results = new List<ValteFenRecord>();
            // The chunks are materialised up front, so the chunking function runs once before any
            // combining starts.
            foreach (var chunk in actions.ChunkValteFens(actions.Records).ToArray())
            {
                //Combine ValteFens
                ValteFenRecord[] combined = chunk.CombineValteFens(
                    actions.GroupValteFensBy,
                    actions.GroupTotalsBy,
                    actions.JoinTotals,
                    actions.AlterValteFen);

                results.AddRange(combined);
            }

            return results.ToArray();
        }

        public static ValteFenRecord[] CombineValteFens(this IEnumerable<ValteFenRecord> data,
            Func<ValteFenRecord, string> fnGroupValteFensBy,
            Func<ValteFenRecord, string> fnGroupTotalsBy,
            Func<ValteFenRecord, string> fnJoinTotals,
            Func<ValteFenRecord, ValteFenRecord[], ValteFenRecord> fnAlterValteFens)
        {
            // The source sequence is enumerated here and again inside Sum_To_Calculate_Mix, so it
            // must yield the same records both times.
            var groupings = data.GroupBy(x => fnGroupValteFensBy(x)).ToArray();
            var sumTotals = data.Sum_To_Calculate_Mix(fnGroupTotalsBy, fnJoinTotals)
                .ToArray();

            // The Join is an inner join: a group whose join key matches no totals entry produces
            // no output. A group matching several totals entries, which happens when the totals
            // key is finer than the join key, is emitted once per match.
            var valteFens = groupings.Select(f => (group: f, first: f.First()))
                .Select(a => (pair: a, count: a.group.Count()))
                .Join(sumTotals, a => fnJoinTotals(a.pair.first), t => t.JoinKey, (a, t) =>
                {
                    var grp = a.pair.group.ToArray();
                    // The with-expression copies every descriptive field from the group's first
                    // record and clears HashKey on the copy.
                    var ft = a.pair.first with { HashKey = null, Period = a.pair.first.Period };
                    // Each average is weighted by the matching total or volume, so larger members
                    // weigh more, and is then rounded to an integer.
                    ft.DealerSalesAvgDOL = RoundToInt.Round(grp
                        .ThisWeightedAverage(x => x.DealerSalesTotal, x => x.DealerSalesAvgDOL));

                    ft.DealerSalesTotal = grp.Sum(x => x.DealerSalesTotal)
                        .ToNullIfZero();

                    // Mix is the group's share of the joined total; for example, a group total of
                    // 30 against a category sum of 120 divides 30 by 120. A zero total yields null
                    // instead of dividing by zero.
                    ft.DealerSalesMix = t.DealerSalesTotal_Sum != 0
                        ? grp.Sum(x => x.DealerSalesTotal ?? 0) / t.DealerSalesTotal_Sum
                        : null;

                    ft.DealerInventoryAvgDOL = RoundToInt.Round(grp
                        .ThisWeightedAverage(x => x.DealerInventoryVolume, x => x.DealerInventoryAvgDOL));

                    ft.DealerInventoryVolume = grp.Sum(x => x.DealerInventoryVolume)
                        .ToNullIfZero();

                    ft.DealerInventoryInTransit = grp.Sum(x => x.DealerInventoryInTransit)
                        .ToNullIfZero();

                    ft.MarketAreaSalesAvgDOL = RoundToInt.Round(grp
                        .ThisWeightedAverage(x => x.MarketAreaSalesTotal, x => x.MarketAreaSalesAvgDOL));

                    ft.MarketAreaSalesTotal = grp.Sum(x => x.MarketAreaSalesTotal)
                        .ToNullIfZero();

                    ft.MarketAreaSalesMix = t.MarketAreaSalesTotal_Sum != 0
                        ? grp.Sum(x => x.MarketAreaSalesTotal) / t.MarketAreaSalesTotal_Sum
                        : null;

                    // Unlike the other averages, this rounded average is also passed through
                    // ToNullIfZero.
                    ft.MarketAreaInventoryAvgDOL = RoundToInt.Round(grp
                        .ThisWeightedAverage(x => x.MarketAreaInventoryVolume, x => x.MarketAreaInventoryAvgDOL))
                        .ToNullIfZero();

                    ft.MarketAreaInventoryVolume = grp.Sum(x => x.MarketAreaInventoryVolume)
                        .ToNullIfZero();

                    ft.MarketAreaInventoryInTransit = grp.Sum(x => x.MarketAreaInventoryInTransit)
                        .ToNullIfZero();

                    ft.MarketAreaInventoryTotal = grp.Sum(x => x.MarketAreaInventoryTotal)
                        .ToNullIfZero();

                    ft.MarketAreaInventoryMix = t.MarketAreaInventoryTotal_Sum != 0
                        ? grp.Sum(x => x.MarketAreaInventoryTotal) / t.MarketAreaInventoryTotal_Sum
                        : null;

                    ft.RegionSalesAvgDOL = RoundToInt.Round(grp
                        .ThisWeightedAverage(x => x.RegionSalesTotal, x => x.RegionSalesAvgDOL));

                    ft.RegionSalesTotal = grp.Sum(x => x.RegionSalesTotal)
                        .ToNullIfZero();

                    // The region mix results also pass through ToNullIfZero, which the dealer and
                    // market area mixes do not.
                    ft.RegionSalesMix = t.RegionSalesTotal_Sum != 0
                        ? (grp.Sum(x => x.RegionSalesTotal) / t.RegionSalesTotal_Sum)
                        .ToNullIfZero()
                        : null;

                    ft.RegionInventoryAvgDOL = RoundToInt.Round(grp
                        .ThisWeightedAverage(x => x.RegionInventoryVolume, x => x.RegionInventoryAvgDOL));

                    ft.RegionInventoryVolume = grp.Sum(x => x.RegionInventoryVolume)
                        .ToNullIfZero();

                    ft.RegionInventoryInTransit = grp.Sum(x => x.RegionInventoryInTransit)
                        .ToNullIfZero();

                    ft.RegionInventoryTotal = grp.Sum(x => x.RegionInventoryTotal)
                        .ToNullIfZero();

                    ft.RegionInventoryMix = t.RegionInventoryTotal_Sum != 0
                        ? (grp.Sum(x => x.RegionInventoryTotal) / t.RegionInventoryTotal_Sum)
                        .ToNullIfZero()
                        : null;

                    return (grp, ft);
                })
                .Select(item => fnAlterValteFens.Invoke(item.ft, item.grp))
                .SetFamilyFields()
                .ToArray();

            return valteFens;
        }


        /// <summary>
        /// Builds one totals entry per group-by key, taking the join key from that group's first
        /// record. Null totals count as zero, so the sums themselves are never null.
        /// </summary>
        public static IEnumerable<Mix_Totals> Sum_To_Calculate_Mix(this IEnumerable<ValteFenRecord> source,
            Func<ValteFenRecord, string> groupByFunction,
            Func<ValteFenRecord, string> joinTotalsOn)
        {
            return source.GroupBy(groupByFunction)
                .ToArray()
                .Select(g => new Mix_Totals
                {
                    JoinKey = joinTotalsOn(g.First()),
                    DealerSalesTotal_Sum = g.Sum(x => x.DealerSalesTotal ?? 0),
                    MarketAreaSalesTotal_Sum = g.Sum(x => x.MarketAreaSalesTotal ?? 0),
                    MarketAreaInventoryTotal_Sum = g.Sum(x => x.MarketAreaInventoryTotal ?? 0),
                    RegionSalesTotal_Sum = g.Sum(x => x.RegionSalesTotal ?? 0),
                    RegionInventoryTotal_Sum = g.Sum(x => x.RegionInventoryTotal ?? 0)
                })
                .ToArray();
        }

        /// <summary>
        /// The stored value is returned for a row whose period is already "Combined". A row that
        /// stands for more than one record gives 3, a single "Previous" row gives 1, and a single
        /// row with any other period gives 2.
        /// </summary>
        public static byte GetCombinedUsingPeriodsValue(int count, ValteFenRecord row)
        {
            if (row.Period == "Combined")
            {
                return row.CombinedUsingPeriods;
            }

            if (count > 1)
            {
                return 3;
            }

            return row.Period == "Previous"
                ? (byte)1
                : (byte)2;
        }
    }
}

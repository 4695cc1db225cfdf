/*
 * Builds the BodyPep summary table from detail records. CreateRecords walks each period in
 * Periods.AllPeriods, aggregates that period's BodyPep records through
 * TryCreateFromBodyPepRecords, and stamps the results as BodyPep summaries before family fields
 * and fingerprints are set. GetBestSummaryTable instead picks between the BodyPep aggregate and
 * the Pep-by-Body records by comparing summed totals, unless a BodyPep record is flagged fake. The
 * static Try methods each filter one category and subcategory pairing and join the two code fields
 * into one code.
 */
using Serilog;
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Precision.Common;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;

namespace ValteFen.Compiler.Fabrication
{
    public class FabricateSummaryBodyPep: ISummaryFabricator, IFabricator, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();
        /// <summary>
        /// Declares that this fabricator must come after the one named FabricateBodyPep, and that
        /// nothing is required to follow it.
        /// </summary>
        public string[] MustRunAfter => new string[] { "FabricateBodyPep" };

        private readonly ILogger log;
        private readonly string categorySort;
        private readonly DealerVehicle vehicle;

        public FabricateSummaryBodyPep(DealerVehicle vehicle, ValteFenCategorySort[] sorts)
        {
            this.categorySort = Extensions.GetSummarySort(sorts, "BodyPep");
            this.log = Serilog.Log.ForContext("SourceContext", nameof(FabricateSummaryBodyPep));
            this.vehicle = vehicle;
        }

        public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
        {
            // Null or empty input yields an empty array rather than an error.
            if (records == null || records.Length == 0)
            {
                return Array.Empty<ValteFenRecord>();
            }

            var fabricated = new List<ValteFenRecord>();
            // Only periods listed in Periods.AllPeriods are visited, so a record whose Period is
            // not in that list contributes nothing. A period with no BodyPep records adds nothing,
            // because the Try call returns false.
            foreach (var period in Periods.AllPeriods)
            {
                using (LogContext.PushProperty("Periods", period))
                {
                    var periodRecords = records.Where(x => x.Period == period).ToArray();
                    if (TryCreateFromBodyPepRecords(periodRecords, out var bodyPepRecords))
                    {
                        fabricated.AddRange(bodyPepRecords);
                    }
                }
            }
            // Every aggregated record is relabelled as a BodyPep summary and its subcategory
            // fields are blanked, since a summary row is keyed by category alone; CategoryCode
            // keeps the value produced by aggregation.
            var rewrites = fabricated.Select(f => f with
                {
                    SummaryOrDetail = "Summary",
                    Category = "BodyPep",
                    CategoryCode = f.CategoryCode,
                    SubCategory = "",
                    SubCategoryDescription = "",
                    SubCategoryCode = "",
                    RawSubCategoryDescription = null
                });

            return rewrites.SetFamilyFields().SetFingerprint().ToArray();
        }
        
        public ValteFenRecord[] GetBestSummaryTable(ValteFenRecord[] valteFens)
        {
            // A fake BodyPep table short-circuits the comparison: its aggregate is returned as is,
            // even if empty, and no choice is logged.
            if (IsBodyPepFake(valteFens))
            {
                TryCreateFromBodyPepRecords(valteFens, out var bodyPepFinal);
                return bodyPepFinal;
            }
            var hasBodyPep = TryCreateFromBodyPepRecords(valteFens, out var bodyRecords);
            TryCreateFromPepRecords(valteFens, out var pepRecords);
            // Each candidate is scored by the sum of its five totals, with a missing total counted
            // as zero, so an empty candidate scores 0.
            var options = new[]
            {
                (Category:"BodyPep",
                Totals: bodyRecords.Sum(x => (x.DealerSalesTotal ?? 0) + (x.MarketAreaInventoryTotal ?? 0) + (x.MarketAreaSalesTotal ?? 0) + (x.RegionInventoryTotal ?? 0) + (x.RegionSalesTotal ?? 0)),
                Records: bodyRecords),
                (Category:"Pep",
                Totals: pepRecords.Sum(x => (x.DealerSalesTotal ?? 0) + (x.MarketAreaInventoryTotal ?? 0) + (x.MarketAreaSalesTotal ?? 0) + (x.RegionInventoryTotal ?? 0) + (x.RegionSalesTotal ?? 0)),
                Records: pepRecords)
            };
            // OrderByDescending is stable, so on a tie BodyPep, listed first, wins. For example,
            // BodyPep 120 against Pep 150 selects Pep, while 150 against 150 keeps BodyPep.
            var best = options.OrderByDescending(x => x.Totals).First();
            var details = options.Select(x => $"{x.Category}:{x.Totals}").StringJoin(";");
            // A warning is raised only when BodyPep records existed but lost to Pep; any other
            // outcome is logged as information.
            if (best.Category != "BodyPep" && hasBodyPep)
            {
                log.Warning("BodyPep table exists. But we are going to use {Category} based on SumOfTotals:{totals} {details}", best.Category, best.Totals, details);
            }
            else
            {
                log.Information("Creating Summary Using: {category} based on SumOfTotals:{totals} {details}", best.Category, best.Totals, details);
            }
            return best.Records;
        }
        
        public bool TryCreateFromBodyPepRecords(IEnumerable<ValteFenRecord> records, out ValteFenRecord[] copy)
        {
            // Only records whose Category is exactly BodyPep count. With none, copy is set to an
            // empty array and false is returned without aggregating.
            var bodyPepRecords = records.Where(x => x.Category == "BodyPep").ToArray();
            if (bodyPepRecords.Any())
            {
                bodyPepRecords = bodyPepRecords.GetRecordsForTableUsingBestCategory(log).ToArray();
                // Records are grouped by CategoryDescription and each group is merged into one
                // record by the shared summary combining function; the method returns true only if
                // aggregation produced at least one record.
                copy = new CombineActions.ActionsBuilder()
                    .SetGroupRecordsByFunction(x => x.CategoryDescription)
                    .With(bodyPepRecords)
                    .SetAlterValteFenFunction(FabricateSummaryBody.SetCombinedUsingPeriodsForSummary)
                    .Aggregate()
                    .ToArray();
                return copy.Any();
            }

            copy = Array.Empty<ValteFenRecord>();
            return false;
        }

        public static bool TryCreateFromBodyRecords(ValteFenRecord[] valteFens, out ValteFenRecord[] copy)
        {
            // The combined code puts the category code first, so CategoryCode B1 with
            // SubCategoryCode P2 gives B1-P2.
            copy = valteFens.Where(x => x.Category == "Body" && x.SubCategory == "Pep")
                .Select(x => x with { CategoryCode = x.CategoryCode + "-" + x.SubCategoryCode })
                .ToArray();

            return copy.Any();
        }
        
        public static bool TryCreateFromPepRecords(ValteFenRecord[] valteFens, out ValteFenRecord[] copy)
        {
            // Here the codes are joined in reverse order, subcategory first. A Pep record with
            // SubCategoryCode B1 and CategoryCode P2 therefore also yields B1-P2, matching the
            // body-first order of TryCreateFromBodyRecords.
            copy = valteFens.Where(x => x.Category == "Pep" && x.SubCategory == "Body")
                .Select(x => x with { CategoryCode = x.SubCategoryCode + "-" + x.CategoryCode })
                .ToArray();

            return copy.Any();
        }

        public bool IsBodyPepFake(ValteFenRecord[] valteFens)
        {
            // True as soon as any BodyPep record carries the IsFake attribute; records of other
            // categories are ignored.
            return valteFens.Where(x => x.Category == "BodyPep" && x.HasAttribute(Attributes.IsFake)).Any();
        }
    }
}

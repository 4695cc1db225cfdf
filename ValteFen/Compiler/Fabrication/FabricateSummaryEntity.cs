/*
 * Builds Entity summary records. CreateRecords picks Entity detail records, falling back to Body
 * records whose subcategory is Entity after running them through SwapColumns. For each period it
 * keeps the best table and hands it to CreateSummaryRecords, which merges records sharing a
 * CategoryDescription and relabels them as Entity summaries. Family fields and fingerprints are
 * set on the combined output.
 */
using Serilog;
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using Precision.Common;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;

namespace ValteFen.Compiler.Fabrication
{
    public class FabricateSummaryEntity: ISummaryFabricator, IFabricator, IJournalAware
    {
        /// <summary>
        /// Subcategories accepted with the Entity category when the vehicle name has no pipe.
        /// </summary>
        public static readonly string[] DEFAULT_SUBCATEGORIES = new[] { "Paint", "Pep", "Body" };

        public string[] MustRunBefore => Array.Empty<string>();
        public string[] MustRunAfter => new string[] { "FabricateBodyPep" };

        private readonly ILogger log;
        private readonly string categorySort;

        public FabricateSummaryEntity( ValteFenCategorySort[] sorts)
        {
            this.categorySort = Extensions.GetSummarySort(sorts, "Entity");
            this.log = Serilog.Log.ForContext("SourceContext", nameof(FabricateSummaryEntity));
        }

        public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
        {
            if (records == null || records.Length == 0)
            {
                return Array.Empty<ValteFenRecord>();
            }

            var fabricated = new List<ValteFenRecord>();
            ValteFenRecord[] entityRecords = Array.Empty<ValteFenRecord>();

            var subCategories = DEFAULT_SUBCATEGORIES;
            // Only the first record's VehicleName is checked, and a pipe in it drops Paint from
            // the accepted subcategories for the whole batch.
            if (records.First().VehicleName.Contains("|"))
            {
                subCategories = new[] { "Pep", "Body" };
            }


            entityRecords = records.SelectByCategoryAndSubCategory(new[] { "Entity" }, subCategories);
            if (!entityRecords.Any())
            {
                // Fallback used when no Entity-category record matches: Body records whose
                // subcategory is Entity are passed through SwapColumns before use.
                entityRecords = records.SelectByCategoryAndSubCategory(new[] { "Body" }, new[] { "Entity" })
                    .SwapColumns();
            }
            // If both selections are empty, an error is logged and an empty array is returned
            // instead of fabricating from nothing.
            if (!entityRecords.Any())
            {
                log.Error("Cannot fabricate Entity summary records because we are missing Entity and Paint tables!");
                return Array.Empty<ValteFenRecord>();
            }

            // Grouping by Period visits only periods present in the selected records, and
            // GetRecordsForTableUsingBestCategory narrows each period to one table before
            // aggregation.
            foreach (var group in entityRecords.GroupBy(x => x.Period))
            {
                using (LogContext.PushProperty("Periods", group.Key))
                {
                    var periodRecords = group.GetRecordsForTableUsingBestCategory(log);
                    var periodSummaryRecords = CreateSummaryRecords(periodRecords);
                    fabricated.AddRange(periodSummaryRecords);
                }
            }

            return fabricated.SetFamilyFields().SetFingerprint().ToArray();
        }

        public ValteFenRecord[] CreateSummaryRecords(IEnumerable<ValteFenRecord> records)
        {
            // Records sharing a CategoryDescription are aggregated into one. The subcategory
            // fields are then cleared, because the summary is keyed by the Entity category alone.
            var summaries = new CombineActions.ActionsBuilder()
                                    .SetGroupRecordsByFunction( x => x.CategoryDescription)
                                    .With(records)
                                    .SetAlterValteFenFunction(FabricateSummaryBody.SetCombinedUsingPeriodsForSummary)
                                    .Aggregate()
                                    .Select(f => f with
                                    {
                                        SummaryOrDetail = "Summary",
                                        Category = "Entity",
                                        SubCategory = "",
                                        SubCategoryDescription = "",
                                        SubCategoryCode = "",
                                        RawSubCategoryDescription = null
                                    });

            return summaries.ToArray();
        }
    }
}

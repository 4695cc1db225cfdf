/*
 * Builds Pep summary records. CreateRecords takes the Pep records through
 * FilterByCategoryAndTransposeIfMissing, groups them by period and keeps the best table for each
 * period. CreateSummaryRecords then merges records sharing a CategoryDescription and stamps them
 * as Pep summaries, and family fields and fingerprints are set last.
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
    public class FabricateSummaryPep : ISummaryFabricator, IFabricator, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();
        public string[] MustRunAfter => new string[] { "FabricateBodyPep" };

        private readonly ILogger log;
        private readonly string categorySort;

        public FabricateSummaryPep( ValteFenCategorySort[] sorts)
        {
            this.categorySort = Extensions.GetSummarySort(sorts, "Pep");
            this.log = Serilog.Log.ForContext("SourceContext", nameof(FabricateSummaryPep));
        }

        public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
        {
            // Null or empty input returns an empty array, so the result is never null.
            if (records == null || records.Length == 0)
            {
                return Array.Empty<ValteFenRecord>();
            }

            var fabricated = new List<ValteFenRecord>();

            // Only periods present after filtering are visited. If nothing survives the filter,
            // the loop does not run and an empty array is returned.
            foreach (var group in records.FilterByCategoryAndTransposeIfMissing("Pep").GroupBy(x => x.Period).ToArray())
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
            // Aggregation merges each CategoryDescription group into one record. Category is then
            // forced to Pep and the subcategory fields are blanked, so every output row is
            // labelled Pep whatever category its inputs carried.
            var summaries = new CombineActions.ActionsBuilder()
                                    .SetGroupRecordsByFunction(x => x.CategoryDescription)
                                    .With(records)
                                    .SetAlterValteFenFunction(FabricateSummaryBody.SetCombinedUsingPeriodsForSummary)
                                    .Aggregate()
                                    .Select(f => f with
                                    {
                                        SummaryOrDetail = "Summary",
                                        Category = "Pep",
                                        SubCategory = "",
                                        SubCategoryDescription = "",
                                        SubCategoryCode = "",
                                        RawSubCategoryDescription = null
                                    });

            return summaries.ToArray();
        }
    }
}

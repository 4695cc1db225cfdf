/*
 * Builds Paint summary records from each record whose SubCategory is Paint. CreateRecords groups
 * them by period, narrows each group to the best table among an allowed list of categories, and
 * passes it to CreateSummaryRecords. That method runs the records through SwapColumns, merges
 * those sharing a CategoryDescription and marks them as summaries.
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
    public class FabricateSummaryPaint : ISummaryFabricator, IFabricator, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();
        public string[] MustRunAfter => new string[] { "FabricateBodyPep" };

        private readonly ILogger log;
        private readonly string categorySort;

        public FabricateSummaryPaint(ValteFenCategorySort[] sorts)
        {
            this.categorySort = Extensions.GetSummarySort(sorts, "Paint");
            this.log = Serilog.Log.ForContext("SourceContext", nameof(FabricateSummaryPaint));
        }

        public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
        {
            if (records == null || records.Length == 0)
            {
                return Array.Empty<ValteFenRecord>();
            }

            var fabricated = new List<ValteFenRecord>();

            // Categories allowed when choosing the table. A pipe in the first record's VehicleName
            // switches the list to Pep, Powertrain and Entity for the whole batch.
            var categories = new[] { "Body", "Pep", "Paint" };
            if (records.First().VehicleName.Contains("|"))
            {
                categories = new[] { "Pep", "Powertrain", "Entity" };
            }


            // Records outside the Paint subcategory are ignored, and the period groups are
            // materialized with ToArray before the loop starts.
            foreach (var group in records.Where(x => x.SubCategory == "Paint").GroupBy(x => x.Period).ToArray())
            {
                using (LogContext.PushProperty("Periods", group.Key))
                {
                    // The false argument and the category list are passed here along with the
                    // logger, whereas the Entity and Pep fabricators call this with the logger
                    // alone.
                    var periodRecords = group.GetRecordsForTableUsingBestCategory(log, false, categories);
                    var periodSummaryRecords = CreateSummaryRecords(periodRecords);
                    fabricated.AddRange(periodSummaryRecords);
                }
            }

            return fabricated.SetFamilyFields().SetFingerprint().ToArray();
        }
        
        public ValteFenRecord[] CreateSummaryRecords(IEnumerable<ValteFenRecord> records)
        {
            var swapped = records.SwapColumns();


            // Category is not overwritten after aggregation, so it keeps whatever the swapped
            // records carried. Both raw descriptions are cleared along with the subcategory
            // fields.
            var summaries = CombineExtensions.Configure(swapped)
                                    .SetGroupRecordsByFunction(x => x.CategoryDescription)
                                    .SetAlterValteFenFunction(FabricateSummaryBody.SetCombinedUsingPeriodsForSummary)
                                    .Aggregate()
                                    .Select(f => f with
                                    {
                                        SummaryOrDetail = "Summary",
                                        SubCategory = "",
                                        SubCategoryDescription = "",
                                        SubCategoryCode = "",
                                        RawSubCategoryDescription = null,
                                        RawCategoryDescription = null
                                    }
            );

            return summaries.ToArray();
        }
    }
}

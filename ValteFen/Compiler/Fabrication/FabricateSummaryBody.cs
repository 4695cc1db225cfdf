/*
 * Turns Body detail records into Body summary records, one pass per period. For each period it
 * picks the single subcategory whose records carry the largest sum of totals. It then aggregates
 * that subcategory's records by family segment, keeping excluded body codes in separate
 * aggregates, and stamps the summary fields. The static helper passed to the aggregation builder
 * sets each aggregate's combined-periods value, and family fields and fingerprints are set on the
 * full result at the end.
 */
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;
using Serilog;
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValteFen.Compiler.Fabrication
{
	public class FabricateSummaryBody : ISummaryFabricator
	{
		private readonly ILogger log;
		private readonly HashSet<string> _bodyCodesToExcludeFromMixCalculation;

		public static readonly string[] DEFAULT_SUBCATEGORIES = new string[] { "Paint", "Pep", "Powertrain" };

		private readonly string categorySort;

		public string[] MustRunBefore => Array.Empty<string>();

		public string[] MustRunAfter => new string[] { "FabricateBodyPep" };

		public FabricateSummaryBody(CodesToExcludeFromBodySummary_Region bodyCodesToIgnore, ValteFenCategorySort[] sorts)
		{
			this.categorySort = sorts.GetSummarySort("Body");
			this.log = Log.ForContext("SourceContext", nameof(FabricateSummaryBody));
			this._bodyCodesToExcludeFromMixCalculation = bodyCodesToIgnore.BodyCodes;
		}

		public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
		{
			if (records == null || records.Length == 0)
			{
				return Array.Empty<ValteFenRecord>();
			}

			string[] subCategoryArray = DEFAULT_SUBCATEGORIES;
			// Only the first record's vehicle name is checked; a name containing a pipe drops
			// Paint from the candidate subcategories.
			if (records.First().VehicleName.Contains("|"))
			{
				subCategoryArray = new string[] { "Pep", "Powertrain" };
			}

			var toReturn = new List<ValteFenRecord>();
			var grps = records
				.Where(x => x.Category == "Body")
				.Where(x => x.SummaryOrDetail == "Detail")
				.GroupBy(x => x.Period)
				.ToArray();
			foreach (var grp in grps)
			{
				// Tags every log line written for this period with its key; the property is
				// removed when each iteration ends.
				using var _ = LogContext.PushProperty("Periods", grp.Key);
				var usingThese = GetBestSubCategoryForSummary(grp, subCategoryArray);
				var summaryRecords = CreateSummaryRecords(usingThese);
				toReturn.AddRange(summaryRecords);
			}

			return toReturn
				.SetFamilyFields()
				.SetFingerprint()
				.ToArray();
		}

		public ValteFenRecord[] CreateSummaryRecords(ValteFenRecord[] records)
		{
			var builder = new CombineActions.ActionsBuilder()
				.SetGroupRecordsByFunction(x => x.FamilySegment);

			// Grouping on a bool gives at most two groups, so records with excluded codes are
			// aggregated apart from the rest and never merged into the same segment record.
			var dupes = records
				.GroupBy(x => _bodyCodesToExcludeFromMixCalculation.Contains(x.CategoryCode))
				.ToArray();
			var toReturn = new List<ValteFenRecord>();
			foreach (var dupe in dupes)
			{
				var ftRecords = builder
					.With(dupe)
					.SetAlterValteFenFunction(SetCombinedUsingPeriodsForSummary)
					.Aggregate()
					.Select((f, index) => f with
					{
						SummaryOrDetail = "Summary",
						Category = "Body",
						SubCategory = "",
						SubCategoryDescription = "",
						SubCategoryCode = "",
						RawSubCategoryDescription = null,
					})
					.ToArray();

				toReturn.AddRange(ftRecords);
			}
			return toReturn.ToArray();
		}

		internal ValteFenRecord[] GetBestSubCategoryForSummary(IEnumerable<ValteFenRecord> records, string[] subCategoriesForSummary)
		{
			// The filter ignores case but the grouping does not, so "pep" and "Pep" become
			// separate candidates.
			var subsGrouped = records
				.Where(x => subCategoriesForSummary.Contains(x.SubCategory, StringComparer.OrdinalIgnoreCase))
				.GroupBy(x => x.SubCategory)
				.Select(x => new
				{
					SubCategory = x.Key,
					RegionInventoryTotal = x.Sum(y => (y.DealerSalesTotal ?? 0) + (y.MarketAreaInventoryTotal ?? 0) + (y.MarketAreaSalesTotal ?? 0) + (y.RegionInventoryTotal ?? 0) + (y.RegionSalesTotal ?? 0)),
					Records = x.ToArray(),
				})
				.OrderByDescending(x => x.RegionInventoryTotal)
				.ToArray();
			var totalsMessage = String.Join(";", subsGrouped
				.Select(x => $"{x.SubCategory}:{x.RegionInventoryTotal}"));
			if (subsGrouped.Any())
			{
				// The highest sum wins, with nulls counting as zero; for example, Paint 100
				// against Pep 250 picks Pep. Equal sums keep their grouping order because the
				// descending sort is stable.
				var toReturn = subsGrouped.First();
				log.Information("Creating Summary Using: {SubCategory} based on SumOfTotals:{totals}", toReturn.SubCategory, totalsMessage);
				return toReturn.Records;
			}

			// With no candidate subcategory, this period produces no summary records.
			log.Error("LANROMEX!? No records with SubCategory of 'Paint', 'Pep', or 'Powertrain'");
			return Array.Empty<ValteFenRecord>();
		}

		/// <summary>
		/// sets <see cref="ValteFenRecord.CombinedUsingPeriods"/> to the sum of the distinct values of the source records, capped at 3
		/// </summary>
		internal static ValteFenRecord SetCombinedUsingPeriodsForSummary(
			ValteFenRecord record,
			ValteFenRecord[] from
			)
		{
			// Duplicate values are removed before summing, and the result is capped. Values 1, 1,
			// 2 give 1 + 2 = 3, while values 2 and 3 give 5, stored as 3. The record is changed in
			// place and returned.
			var combinedPeriods = from.Select(x => x.CombinedUsingPeriods).Distinct().Sum(x => x);
			record.CombinedUsingPeriods = (byte)Math.Min(combinedPeriods, 3);
			return record;
		}
	}
}

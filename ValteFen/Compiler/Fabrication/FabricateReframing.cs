/*
 * Builds Options detail records by pairing one representative record per family segment with each
 * reframing that has the same category code, and also offers a vehicle-name test. CreateRecords
 * runs the grouping, join, sorting and fingerprinting as one query. The extension method supplies
 * the base record from which each new record takes its identity and category fields.
 */
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;
using Precision.Common;
using Serilog;
using System;
using System.Linq;

namespace ValteFen.Compiler.Fabrication
{
	/// <summary>
	/// Creates 1 record per reframing for each family segment whose category code matches the reframing
	/// </summary>
	public class FabricateReframings : IFabricator, IJournalAware
	{
		private readonly ILogger log;
		private readonly InventoryReframing[] _reframings;

		public FabricateReframings(InventoryReframing[] reframings)
		{
			this.log = Log.ForContext("SourceContext", nameof(FabricateReframings));
			this._reframings = reframings;
		}

		public string[] MustRunBefore => new string[]
		{
			"FabricateSummaryBodyPep"
		};

		public string[] MustRunAfter => new string[]
		{
			"FabricateBodyPep"
		};

		/// <summary>
		/// Returns false only for the four names listed, compared exactly and case-sensitively; any
		/// other name, including a mixed-case "Ranger", returns true.
		/// </summary>
		public static bool ForVehicle(DealerVehicle vehicle)
		{
			switch (vehicle.VehicleName)
			{
				case "F-150":
				case "F SERIES":
				case "MUSTANG":
				case "RANGER":
					return false;
				default:
					return true;
			}
		}

		public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
		{
			if (
				records.None()
				|| _reframings.None()
				)
			{
				return Array.Empty<ValteFenRecord>();
			}
			// This is an inner join. A segment whose representative's code matches no reframing
			// yields nothing, and one that matches two reframings yields two records. For example,
			// reframing codes X, X and Z against a segment with code X give two Options records.
			return records
				.GroupBy(x => x.FamilySegment)
				.Select(x => x.First())
				.ToArray()
				.Join(
					this._reframings,
					ft => ft.CategoryCode,
					ir => ir.CategoryCode,
					(ft, ir) => ft.CreateDefaultValteFenDetailRecord() with
					{
						SubCategory = "Options",
						SubCategoryCode = ir.ShortCode,
						SubCategoryDescription = ir.Build ?? "",
						Attributes = Attributes.JoinAttribute(ft, Attributes.IR, ir.Weights)
					})
				.OrderBy(x => x.FamilySegment)
				.ThenBy(x => x.SubCategoryCode)
				.ToArray()
				.SetFingerprint()
				.Distinct()
				.ToArray();
		}
	}

	public static class ReframingExtensions
	{
		/// <summary>
		/// Copies only identity, period and category fields, so totals, attributes and subcategory
		/// fields start at their defaults.
		/// </summary>
		public static ValteFenRecord CreateDefaultValteFenDetailRecord(this ValteFenRecord ft)
		{
			return new ValteFenRecord
			{
				DealerCode = ft.DealerCode,
				DealerID = ft.DealerID,
				VehicleName = ft.VehicleName,
				Family = ft.Family,
				FamilySegment = ft.FamilySegment,
				Period = ft.Period,
				SummaryOrDetail = ft.SummaryOrDetail,
				Category = ft.Category,
				CategoryCode = ft.CategoryCode,
				CategoryDescription = ft.CategoryDescription,
			};
		}
	}

}

/*
 * Builds VinDetail rows from extracted VINs using per-vehicle configurations, then sums them up
 * into statuses for each dealer and vehicle. LoadVinConfigurations must run first. It fills the
 * collection from the data store, and CreateVinDetails throws while ConfigCollection is null.
 */
using Fatr.Jobs;
using Fatr.Data;
using Precision.Common;
using Precision.Common.Data;
using Precision.ValteFen.Shared;

namespace Precision.Vin.Compiler;

public class VinDetailCompiler
{
	public VinConfigurationCollection? ConfigCollection { get;  set; }

	public async Task<VinConfigurationCollection> LoadVinConfigurations(string[] vehicleNames, IVinDataStore db)
	{
		this.ConfigCollection = new VinConfigurationCollection(vehicleNames);

		// add default mappings for custom items.
		var templates = await db.LoadVinTemplatesAsync();

		var defaults = typeof(VinDetail).GetProperties().Select(x => new VinTemplate() { VinFileColumnName = x.Name, VinTableColumnName = x.Name }).ToArray();

		// Stored templates come before the identity defaults in the union, and the first mapping
		// for a file column wins, so stored templates take precedence.
		ConfigCollection.AddFeatureToPropertyMappings(templates.Union(defaults).ToArray());

		await db.LoadVinTemplateCodeMappingsAsync();

		// load powertrain groupings into each configuration.
		var powertrainGroupings = await db.LoadPowertrainGroupingsAsync();
		// Assigning through the indexer creates a configuration for any vehicle that has groupings
		// but was not passed in.
		foreach (var item in powertrainGroupings.GroupBy(x => x.VehicleName))
		{
			ConfigCollection[item.Key].PowertrainGroupings = item.ToArray();
		}

		// Ignore lists are loaded last, so they also reach configurations created by the
		// powertrain step.
		var ignoreFeatures = await db.LoadVinTemplateIgnoreAsync();
		ConfigCollection.AddIgnoreFeatures(ignoreFeatures);

		return ConfigCollection;
	}

	public virtual VinDetail[] CreateVinDetails(ExtractVin[] extractVins)
	{
		List<VinDetail> details = new List<VinDetail>();

		if (ConfigCollection == null) { throw new InvalidOperationException("You must call LoadVinConfigurations first."); }

		foreach (var vin in extractVins)
		{
			var config = ConfigCollection[vin.Vehicle];

			var detail =
				vin
				.IgnoreFeatures(config)
				.UpdateFeatureNames(config)
				.CreateVinDetail()
				.SetFeatures(vin)
				.SetPaint2()
				.SetPowertrain()
				.SetEntity(config)
				.SetAvailable();

			details.Add(detail);
		}

		return details.ToArray();
	}

	public VinDetailStatus[] CreateVinDetailStatus(VinDetail[] vinDetails)
	{
		// Only rows whose CTP is null or "No" count. Each dealer, code and vehicle group takes the
		// latest derived date among its rows.
		var statuses = vinDetails
		.Where(vin => (vin.CTP ?? "No").Equals("No", StringComparison.OrdinalIgnoreCase))
		.GroupBy(vin => new { vin.DealerID, vin.DealerCode, vin.Vehicle })
		.Select(g => new VinDetailStatus
		{
			DealerID = g.Key.DealerID,
			DealerCode = g.Key.DealerCode,
			VehicleName = g.Key.Vehicle,
			ReportDate = g.Max(GetReportDate),
			CompiledOn = DateTime.Now
		}).ToArray();

		// Max throws on an empty sequence, hence the early return.
		if (statuses.Length == 0) { return statuses; }

		var maxReportDate = statuses.Max(x => x.ReportDate);

		// Statuses without a report date get the latest report date.
		statuses.Where(x => x.ReportDate == DateTime.MinValue)
			.ForEach(x => x.ReportDate = maxReportDate);

		return statuses;
	}

	internal static DateTime GetReportDate(VinDetail v)
	{
		// Untraded Stock rows use ArrivalDate plus DaysOnLot: arrival on the 1st with DaysOnLot 5
		// gives the 6th. Sold rows use SoldDate plus DaysAgoSold. Traded stock and every other
		// case give DateTime.MinValue.
		if (v.Status.IsNullOrEmpty()) { return DateTime.MinValue; }

		if (v.Status.Equals("Stock", StringComparison.OrdinalIgnoreCase))
		{
			if (v.ArrivalDate != null)
			{
				if ((v.Trade ?? "No").Equals("No", StringComparison.OrdinalIgnoreCase))
				{
					return v.ArrivalDate.Value.AddDays(Convert.ToInt32(v.DaysOnLot));
				}
			}
		}

		if (v.Status.Equals("Sold", StringComparison.OrdinalIgnoreCase))
		{
			if (v.SoldDate != null)
			{
				return v.SoldDate.Value.AddDays(Convert.ToInt32(v.DaysAgoSold));
			}
		}

		return DateTime.MinValue;
	}


}

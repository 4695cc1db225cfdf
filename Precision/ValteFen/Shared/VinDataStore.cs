using System.ComponentModel.DataAnnotations.Schema;
using Precision.Common.Data;

namespace Precision.ValteFen.Shared;

/// <summary>
/// Where the VIN compiler loads its configuration from.
/// </summary>
public interface IVinDataStore
{
	Task<VinTemplate[]> LoadVinTemplatesAsync();
	Task<VinTemplateCodeMapping[]> LoadVinTemplateCodeMappingsAsync();
	Task<PowertrainGrouping[]> LoadPowertrainGroupingsAsync();
	Task<VinTemplateIgnore[]> LoadVinTemplateIgnoreAsync();
}

/// <summary>
/// A row of the powertrain grouping lookup, with its Vehicle column read as VehicleName.
/// </summary>
public class PowertrainGrouping : ValteFen_PowertrainLookup
{
	[NotMapped]
	public string VehicleName => Vehicle;
}

using Newtonsoft.Json;
using Posh.Data;
using ValteFen.Compiler.Data;

namespace Posh.Pi.Converters;

/// <summary>
/// Turns the compiler's records and progress into the rows the local database stores, by property
/// name (the JSON names of ValteFenRecord are the column names, e.g. DataFormatLevel).
/// </summary>
public static class ValteFenConverter
{
	public static ValteFenDetail[] ConvertValteFens(ValteFenRecord[] records)
	{
		return JsonConvert.DeserializeObject<ValteFenDetail[]>(JsonConvert.SerializeObject(records))!;
	}

	/// <summary>
	/// A copy without the dealer vehicle it was compiled for.
	/// </summary>
	public static ValteFenProgress ConvertProgress(ValteFenProgress progress)
	{
		return new ValteFenProgress
		{
			DealerID = progress.DealerID,
			DealerCode = progress.DealerCode,
			VehicleName = progress.VehicleName,
			UpdatedOn = progress.UpdatedOn,
			CompiledOn = progress.CompiledOn,
			Imported = progress.Imported,
			Message = progress.Message,
			CurReportInfo = progress.CurReportInfo,
			PreReportInfo = progress.PreReportInfo,
		};
	}
}

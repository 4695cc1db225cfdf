/*
 * Status row for one dealer and vehicle, holding its latest report date and compile time.
 */
namespace Fatr.Data;

public class VinDetailStatus
{
	public int DealerID { get; set; }
	public string DealerCode { get; set; } = String.Empty;
	public string VehicleName { get; set; } = String.Empty;
	public DateTime ReportDate { get; set; }
	public DateTime CompiledOn { get; set; }
}

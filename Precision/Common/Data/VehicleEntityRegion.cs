/*
 * Maps Vehicle_Entity_Region rows that link a vehicle and a region to an entity and its peps.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("Vehicle_Entity_Region")]
public class VehicleEntityRegion
{ 
	public string VehicleCatalogId { get; set; }
	public string VehicleKey { get; set; }
	public string RegionCode { get; set; }
	public string EntityId { get; set; }
	public string Peps { get; set; }
	/// <summary>
	/// Set to local time when the object is constructed, unless a value is assigned afterwards.
	/// </summary>
	public DateTime DownloadedOn { get; set; } = DateTime.Now;
}

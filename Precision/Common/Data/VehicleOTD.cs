/*
 * Maps Vehicle_OTD rows for a VehicleKey. Unlike VehicleBase, the availability flags here have no
 * initializer, so a new instance starts with both false.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("Vehicle_OTD")]
public class VehicleOTD
{
	public string VehicleKey { get; set; }
	public string RegAllocVlCode { get; set; }
	public string WholesaleVehicleName { get; set; }
	public string VehicleName { get; set; }
	public string EntityIDs { get; set; }
	public bool AvailableInUS { get; set; }
	public bool AvailableInCanada { get; set; }
}

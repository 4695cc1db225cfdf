namespace Posh.Data;

/// <summary>
/// A colour the export shows for a code.
/// </summary>
public class CustomColor
{
	public string ColorCode { get; set; }
	public string HTMLColor { get; set; }
}

/// <summary>
/// A specialty line of a vehicle (Vehicle_Specialty).
/// </summary>
public class SpecialtyConfig
{
	public string VehicleName { get; set; }
	public string SpecialtyName { get; set; }
	public string Category { get; set; }
	[System.ComponentModel.DataAnnotations.Schema.Column("CategoryCodes")]
	public string CategoryCodesString { get; set; }
}

/// <summary>
/// A row of the ValteFen sales export.
/// </summary>
public class vwValteFenExport
{
	public string DealerName { get; set; }
	public string DealerCode { get; set; }
	public string CategoryCode { get; set; }
	public double? InventoryMix { get; set; }
	public double? TargetMix { get; set; }
	public double? MarketHeat { get; set; }
	public double? Var2Target { get; set; }
}

using System.ComponentModel.DataAnnotations.Schema;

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
	[Column("CategoryCodes")]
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

/// <summary>
/// A vehicle of a stored dealer (vwDealerVehicles), with the dealer code of its division.
/// </summary>
public class DealerVehicle
{
	public int DealerID { get; set; }
	public string DealerCode { get; set; }
	public string DealerName { get; set; }
	public string Country { get; set; }
	public string RegionCode { get; set; }
	public string DivisionCode { get; set; }
	public string ModelLineId { get; set; }
	[Column("Name")]
	public string VehicleName { get; set; }
	public string VehicleKey { get; set; }
	public int Year { get; set; }
	public bool HasEntity { get; set; }
	public bool IsIR { get; set; }
	public bool IsOTD { get; set; }
}

/// <summary>
/// A compiled ValteFen row as the local database keeps it (vwPosh_ValteFen_Detail), including the
/// calculated mixes, TargetMix and heat that the export reads.
/// </summary>
public class ValteFenDetail
{
	public string HashKey { get; set; }
	public int DealerID { get; set; }
	public string DealerCode { get; set; }
	public string VehicleName { get; set; }
	public string Family { get; set; }
	public string FamilySegment { get; set; }
	public int FamilySegmentTotalIndex { get; set; }
	public string Period { get; set; }
	public string Category { get; set; }
	public string DataFormatLevel { get; set; }
	public string CategoryCode { get; set; }
	public string CategoryDescription { get; set; }
	public string SubCategory { get; set; }
	public string SubCategoryCode { get; set; }
	public string SubCategoryDescription { get; set; }
	public string DuplicateKey { get; set; }
	public byte ExistsInPeriods { get; set; }
	public string CustomSort { get; set; }
	public string CustomRowColor { get; set; }
	public decimal? TargetMix { get; set; }
	public short? DealerSalesAvgDOL { get; set; }
	public short? DealerSalesTotal { get; set; }
	public decimal? DealerSalesMix { get; set; }
	public short? DealerInventoryAvgDOL { get; set; }
	public short? DealerInventoryVolume { get; set; }
	public short? DealerInventoryInTransit { get; set; }
	public decimal? DealerInventoryMix { get; set; }
	public short? MarketAreaSalesAvgDOL { get; set; }
	public short? MarketAreaSalesTotal { get; set; }
	public decimal? MarketAreaSalesMix { get; set; }
	public short? MarketAreaInventoryAvgDOL { get; set; }
	public short? MarketAreaInventoryVolume { get; set; }
	public short? MarketAreaInventoryInTransit { get; set; }
	public short? MarketAreaInventoryTotal { get; set; }
	public decimal? MarketAreaInventoryMix { get; set; }
	public decimal? MarketArea_Heat { get; set; }
	public short? RegionSalesAvgDOL { get; set; }
	public short? RegionSalesTotal { get; set; }
	public decimal? RegionSalesMix { get; set; }
	public short? RegionInventoryAvgDOL { get; set; }
	public short? RegionInventoryVolume { get; set; }
	public short? RegionInventoryInTransit { get; set; }
	public short? RegionInventoryTotal { get; set; }
	public decimal? RegionInventoryMix { get; set; }
	public decimal? Region_Heat { get; set; }
	public string Attributes { get; set; }
}

/// <summary>
/// A compiled VIN row as the local database keeps it (vwPosh_Vin_Detail).
/// </summary>
public class VINDetailRecord : Precision.Common.Data.VinDetail
{
	public int ID { get; set; }
}

/// <summary>
/// A row of the VIN export: the VIN row with its dealer's name.
/// </summary>
public class vwVinExport : Precision.Common.Data.VinDetail
{
	public string DealerName { get; set; }
}

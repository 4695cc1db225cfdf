/*
 * Describes one data row as an interface: dealer, vehicle, period, category, subcategory and
 * family-segment labels; short sales and inventory figures for the dealer, market-area and region
 * levels; writable decimal results; and an attached calculator. Alongside it are string-constant
 * sets for attribute keys and format levels. ValteFenInputSettings compares DataFormatLevel
 * against ValteFenFormats.Summary when it chooses inputs.
 */
using System.Text.Json.Serialization;

namespace ValteFens.Shared;

public interface IValteFenBase
{
    public int DealerID { get; }
    public string DealerCode { get; }
    public string VehicleName { get; }
    public string Period { get; }
    public string DataFormatLevel { get; }
    public string Category { get; }
    public string CategoryCode { get; }
    public string CategoryDescription { get; }
    public string RawCategoryDescription { get; }

    public string SubCategoryCode { get; }
    public string SubCategory { get; }
    public string SubCategoryDescription { get; }
    public string RawSubCategoryDescription { get; }

    public string Family { get; }
    public string FamilySegment { get; }
    public short FamilySegmentTotalIndex { get; }
    /// <summary>
    /// WeightedAverages pairs each sales AvgDOL value with its matching SalesTotal, which serves as
    /// the weight.
    /// </summary>
    public short DealerSalesAvgDOL { get; }
    public decimal DealerSalesMix { get; set; }
    public short DealerSalesTotal { get; set; }
    public short VinDealerSalesAvgDOL { get; }
    public short VinDealerSalesTotal { get; set; }
    public decimal VinDealerSalesMix { get; }
    public short DealerSalesAdjustment { get; set; }
    public short DealerInventoryAvgDOL { get; }
    public short DealerInventoryTotal { get; }
    public decimal DealerInventoryMix { get; set; }
    public short DealerInventoryInTransit { get; set; }
    public short DealerInventoryVolume { get; set; }
    public short MarketAreaSalesAvgDOL { get; set; }
    public decimal MarketAreaSalesMix { get; set; }
    public short MarketAreaSalesTotal { get; set; }
    public short MarketAreaSalesAdjustment { get; set; }

    public short MarketAreaInventoryAvgDOL { get; }
    public short MarketAreaInventoryInTransit { get; set; }
    public decimal MarketAreaInventoryMix { get; set; }
    public short MarketAreaInventoryTotal { get; }
    public short MarketAreaInventoryVolume { get; set; }

    public short RegionInventoryAvgDOL { get; }
    public short RegionInventoryInTransit { get; set; }
    public decimal RegionInventoryMix { get; set; }
    public short RegionInventoryTotal { get; }
    public short RegionInventoryVolume { get; set; }

    public short RegionSalesAvgDOL { get; }
    public decimal RegionSalesMix { get; set; }
    public short RegionSalesTotal { get; set; }
    public short RegionSalesAdjustment { get; set; }

    /// <summary>
    /// JsonIgnore leaves the calculator out of System.Text.Json output, so a deserialized row has a
    /// null Calculator until one is assigned.
    /// </summary>
    [JsonIgnore]
    public IValteFenCalculation? Calculator { get; set; }
   
    /// <summary>
    /// These results have setters so values can be written back onto the row. DemandScore,
    /// SupplyAdjustment and TurnRateAdjustment share their prefixes with the tuning groups in
    /// ValteFenInputSettings.
    /// </summary>
    decimal TargetMix { get; set; }
    decimal Variance { get; set; }
    decimal AverageTurnPercent { get; set; }
    decimal OverstockPercentage { get; set; }
    decimal DemandScore { get; set; }
    decimal SupplyAdjustment { get; set; }
    decimal TurnRateAdjustment { get; set; }
    string? CustomRowColor { get; }
    string? CustomSort { get; }
    string HashKey { get; }
    public bool HasAttribute(string attributeName, string? attributeValue = null);
}
/// <summary>
/// Some stored values differ from their member names: Muted is "MUTED", TargetMixFormula is
/// "TgtMixFx" and ChangedCategory is "OldCategory". Compare against the constants, never against
/// the member names.
/// </summary>
public static class ValteFenAttributeKeys
{
    public const string Foreground = "Foreground";
    public const string IR = "IR";
    public const string ReadOnly = "ReadOnly";
    public const string IsFake = "IsFake";
    public const string Muted = "MUTED";
    public const string TargetMixFormula = "TgtMixFx";
    public const string Inferred = "Inferred";
    public const string Combined_Pvs = "COMBINED_PVS";
    public const string Combined_Cur = "COMBINED_CUR";
    public const string ExcludeFromSpecialCalculations = "ExcSpecCalc";
    public const string StandardizeCode = "StandardizeCode";
    public const string Failed = "Failed";
    public const string IYST_NoCode = "IYST_NoCode";
    public const string ChangedCategory = "OldCategory";
    public const string IsCustomTotal = "IsCustomTotal";
}
public interface IValteFenCalculation
{
    string Id { get; }
    string FamilySegment { get; }
    void PerformCalculations();
    void UpdateTotalsAndCalculate( );
    decimal SumOfDealerSalesTotal { get; }
}

/// <summary>
/// Because of nameof, each value equals its member name; for example, Summary is "Summary".
/// </summary>
public static class ValteFenFormats
{
    public const string Summary = nameof(Summary);
    public const string Detail = nameof(Detail);
    public const string Totals = nameof(Totals);
}

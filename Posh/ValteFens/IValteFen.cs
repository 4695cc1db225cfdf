namespace Posh.ValteFens;

/// <summary>
/// One row of the valtefen report: category, family and period, with inventory and sales figures
/// at dealer, market-area and region level. Nullable figures let a row leave a value blank.
/// </summary>
public interface IValteFen
{
    #region misc
    string Category { get; }
    string SubCategory { get; }
    short? DealerInventoryAvgDOL { get; }
    /// <summary>
    /// In-transit, volume and mix carry setters while average days on lot and inventory totals are
    /// read-only, so only the former can be assigned through this interface.
    /// </summary>
    short? DealerInventoryInTransit { get; set; }
    short? DealerInventoryVolume { get; set; }
    decimal? DealerInventoryMix { get; set; }
    short? DealerInventoryTotal { get; }
    short? DealerSalesAvgDOL { get; }
    decimal? DealerSalesMix { get; set; }
    short? DealerSalesTotal { get; set; }
    string Family { get; }
    string FamilySegment { get; }
    int FamilySegmentTotalIndex { get; }
    short? MarketAreaInventoryAvgDOL { get; }
    short? MarketAreaInventoryInTransit { get; set; }
    decimal? MarketAreaInventoryMix { get; set; }
    short? MarketAreaInventoryTotal { get; }
    short? MarketAreaInventoryVolume { get; set; }
    short? MarketAreaSalesAvgDOL { get; set; }
    decimal? MarketAreaSalesMix { get; set; }
    short? MarketAreaSalesTotal { get; set; }
    string Period { get; }
    short? RegionInventoryAvgDOL { get; }
    short? RegionInventoryInTransit { get; set; }
    decimal? RegionInventoryMix { get; set; }
    short? RegionInventoryTotal { get; }
    short? RegionInventoryVolume { get; set; }
    short? RegionSalesAvgDOL { get; }
    short? RegionSalesTotal { get; set; }
    decimal? RegionSalesMix { get; set; }
    decimal? TargetMix { get; set; }
    decimal? MarketInventoryVarToStock { get; set; }
    decimal? VarToTarget { get; set; }
    #endregion misc
}

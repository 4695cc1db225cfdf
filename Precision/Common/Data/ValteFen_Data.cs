/*
 * Holds one row of a sales and inventory report for a dealer, vehicle, category and subcategory,
 * with the same metric set repeated at dealer, market area and region level. Ten columns, ordered
 * 0 to 9 through Column Order, form the composite key. Rows that match on dealer, vehicle and
 * categories stay distinct when their file name, creation time or report time differs. No Table
 * attribute is given, so the table name comes from the mapping's naming rules.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

public class ValteFen_Data
{
    [Key, Column(Order = 0), StringLength(10)] public string DealerCode { get; set; }

    [Key, Column(Order = 1), StringLength(50)] public string Vehicle { get; set; }

    /// <summary>
    /// Because this is part of the key, the same report row can exist once for each IsCurrent
    /// value.
    /// </summary>
    [Key, Column(Order = 2)] public byte IsCurrent { get; set; }

    [Key, Column(Order = 3), StringLength(550)] public string Category { get; set; }

    [Key, Column(Order = 4)] public string CategoryDescription { get; set; }

    [Key, Column(Order = 5), StringLength(550)] public string SubCategory { get; set; }

    [Key, Column(Order = 6)] public string SubCategoryDescription { get; set; }

    /// <summary>
    /// Every metric is nullable, so a missing figure stays null and does not read as zero.
    /// </summary>
    public int? DealerSalesAvgDOL { get; set; }

    public int? DealerSalesTotal { get; set; }

    public int? DealerSalesMix { get; set; }

    public int? DealerInventoryAvgDOL { get; set; }

    public int? DealerInventoryVolume { get; set; }

    public int? DealerInventoryInTransit { get; set; }

    public int? DealerInventoryTotal { get; set; }

    public int? DealerInventoryMix { get; set; }

    public int? MarketAreaSalesAvgDOL { get; set; }

    public int? MarketAreaSalesTotal { get; set; }

    public int? MarketAreaSalesMix { get; set; }

    public int? MarketAreaInventoryAvgDOL { get; set; }

    public int? MarketAreaInventoryVolume { get; set; }

    public int? MarketAreaInventoryInTransit { get; set; }

    public int? MarketAreaInventoryTotal { get; set; }

    public int? MarketAreaInventoryMix { get; set; }

    public int? RegionSalesAvgDOL { get; set; }

    public int? RegionSalesTotal { get; set; }

    public int? RegionSalesMix { get; set; }

    public int? RegionInventoryAvgDOL { get; set; }

    public int? RegionInventoryVolume { get; set; }

    public int? RegionInventoryInTransit { get; set; }

    public int? RegionInventoryTotal { get; set; }

    public int? RegionInventoryMix { get; set; }

    [Key, Column(Order = 7), StringLength(50)] public string FileName { get; set; }

    /// <summary>
    /// smalldatetime rounds to the minute, so two times within the same minute become equal key
    /// values.
    /// </summary>
    [Key, Column(Order = 8, TypeName = "smalldatetime")]
    public DateTime CreatedDateTime { get; set; }

    [Key, Column(Order = 9, TypeName = "smalldatetime")]
    public DateTime ReportDateTime { get; set; }

    public int? DealerID { get; set; }
}

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Newtonsoft.Json;

namespace ValteFen.Compiler.Data;

/// <summary>
/// One report row for a dealer, model family and category in a period, with market-area and
/// regional figures beside the dealer's own. Properties marked NotMapped are not stored by EF Core,
/// but Newtonsoft.Json still serializes them.
/// </summary>
public record ValteFenRecord
{
    /// <summary>
    /// This value drives GetHashCode, so set it before the record is used as a hash key.
    /// </summary>
    public string? HashKey { get; set; }

    /// <summary>
    /// Init-only identity fields can be set only in an initializer or a `with` expression.
    /// </summary>
    public int DealerID { get; init; }
    public string DealerCode { get; init; }

    [StringLength(50)]
    /// <summary>
    /// Also known as Catalog Name
    /// </summary>
    public string? VehicleName { get; set; }
    /// <summary>
    /// Also known as Nameplate
    /// </summary>
    [StringLength(150)]
    public string? Family { get; set; }
    [StringLength(150)]
    public string? FamilySegment { get; set; }
    /// <summary>
    /// Readers must treat -2 as "not assigned", since 0 is a real index.
    /// </summary>
    public int FamilySegmentTotalIndex { get; set; } = -2; //value of -2 so the system can tell the difference between 0 and -2.

    public string Period { get; init; }
    /// <summary>
    /// [Parent, Type of Analysis, Category Code]
    /// </summary>
    public string Category { get; set; }
    /// <summary>
    /// [DataFormatLevel]
    /// </summary>
    [Column("DataFormatLevel")]
    [JsonProperty("DataFormatLevel")]
    public string SummaryOrDetail { get; init; }
    /// <summary>
    /// [Category Code]
    /// </summary>
    [StringLength(50)]
    public string? CategoryCode { get; set; }
    /// <summary>
    /// Often known as Type of series (TOS).  Also known as Category Description
    /// </summary>
    [StringLength(150)]
    public string? CategoryDescription { get; set; }
    /// <summary>
    /// Often known as Body Style.  
    /// [Type]
    /// </summary>
    [StringLength(10)]
    public string? SubCategory { get; set; }
    /// <summary>
    /// SubCategoryCode:  [Base Group]
    /// </summary>
    [StringLength(50)]
    public string? SubCategoryCode { get; set; }
    /// <summary>
    /// SubCategoryDescription:  [Base Group Description]
    /// </summary>
    [StringLength(150)]
    public string? SubCategoryDescription { get; set; }
    /// <summary>
    /// The stored column and the JSON name stay "DuplicateKey", so renaming this property does not
    /// change persisted or serialized data.
    /// </summary>
    [StringLength(4)]
    [Column("DuplicateKey")]
    [JsonProperty("DuplicateKey")]
    public char? ConflictKey { get; set; }
    /// <summary>
    /// There is no StringLength here, so the raw text has no length limit in validation or schema.
    /// </summary>
    public string? RawCategoryDescription { get; set; }
    public string? RawSubCategoryDescription { get; set; }

    /// <summary>
    /// [ExistsInPeriods]
    /// </summary>
    [Column("ExistsInPeriods")]
    [JsonProperty("ExistsInPeriods")]
    [NotMapped]
    public byte CombinedUsingPeriods { get; set; }

    [StringLength(10)]
    public string? CustomSort { get; set; }
    /// <summary>
    /// This is never null unless a caller assigns null. It is not a database column, but it is
    /// still written to JSON.
    /// </summary>
    [NotMapped]
    public Sorting Sorts { get; set; } = new Sorting();
    [StringLength(10)]
    public string? CustomRowColor { get; set; }
    /// <summary>
    /// TOS Target Ratio [TOS Target Ratio]
    /// </summary>
    [NotMapped]
    public decimal? TargetMix { get; set; }

//BarChart Footer Properties.

    [Obsolete("Not used in the current version of ValteFen", true)]
    [NotMapped]
    public decimal? BSPre { get; set; }
    /// <summary>
    /// BS Indicator or Days Supply:  Return of 0.00 is valid and represents products with the largest BarChart Value.  Null means unknown or unable to calculate.
    /// Example:  how many days it will supply.
    /// MasterDOL * TargetMix = BSIndicator
    /// </summary>
    [Obsolete("Not used in the current version of ValteFen", true)]
    [NotMapped]
    public decimal? BSIndicator { get; set; }
    /// <summary>
    /// MasterDOL;  Examples: [Weighted Averaged Days Supply from All sources: Master DOL Data]
    /// </summary>
    [Obsolete("Not used in the current version of ValteFen", true)]
    [NotMapped]
    public decimal? MasterDOL { get; set; }

//Dealer from this line forward...
    /// <summary>
    /// Dealer_DOL
    /// </summary>
    public short? DealerSalesAvgDOL { get; set; }//: DS Data
    /// <summary>
    /// Counts are short, so each one is limited to -32,768..32,767.
    /// </summary>
    public short? DealerSalesTotal { get; set; }
    /// <summary>
    /// Mix values exist only in memory and in JSON. They are lost on a database round trip unless
    /// they are recalculated.
    /// </summary>
    [NotMapped]
    public decimal? DealerSalesMix { get; set; }
    public short? DealerInventoryAvgDOL { get; set; }
    public short? DealerInventoryVolume { get; set; }
    public short? DealerInventoryInTransit { get; set; }
    /// <summary>
    /// Days Supply (DealerSales & Inventory)
    /// </summary>
    /// <Returns>Null means unable to calculate this.  Only applies to (DealerSales & Inventory)</Returns>
    ///// <Remarks>
    /// DealerInventoryAvgDOL - DealerSalesAvgDOL
    /// </Remarks>
    [NotMapped]
    [Obsolete("Not used in the current version of ValteFen", true)]
    public int? DealerSalesDOL_Diff { get; set; }

    /// <summary>
    /// NOTE this refers to MarketArea and not just Market!
    /// </summary>
    public short? MarketAreaSalesAvgDOL { get; set; }//: MS Data
    public short? MarketAreaSalesTotal { get; set; }
    [NotMapped]
    public decimal? MarketAreaSalesMix { get; set; }
    /// <summary>
    /// NOTE:  Now every record will have the market area inventory columns, they will be just
    ///     null until super level data is processed.
    /// </summary>
    public short? MarketAreaInventoryAvgDOL { get; set; }
    public short? MarketAreaInventoryVolume { get; set; }
    public short? MarketAreaInventoryInTransit { get; set; }
    /// <summary>
    /// This calculated total is a stored column, unlike DealerInventoryTotal, which is NotMapped.
    /// </summary>
    public short? MarketAreaInventoryTotal { get; set; } //Calculated value.
    [NotMapped]
    public decimal? MarketAreaInventoryMix { get; set; }
    /// <summary>
    /// Days Supply (MarketAreaSales & Inventory)
    /// </summary>
    /// <Returns>Null means unable to calculate this.  Only applies to (MarketAreaSales & Inventory)</Returns>
    ///// <Remarks>
    /// MarketAreaInventoryAvgDOL - MarketAreaSalesAvgDOL
    /// </Remarks>
    [NotMapped]
    [Obsolete("Not used in the current version of ValteFen", true)]
    public int? MarketAreaSalesDOL_Diff { get; set; }

    /// <summary>
    /// $Letter$Number$, the $ represent nothing is determined, value will be null.      
    /// </summary>
    [NotMapped]
    public decimal? MarketArea_Heat { get; set; }
    /// <summary>
    /// Regions
    /// </summary>
    public short? RegionSalesAvgDOL { get; set; } //: RS Data
    public short? RegionSalesTotal { get; set; }
    [NotMapped]
    public decimal? RegionSalesMix { get; set; }
    public short? RegionInventoryAvgDOL { get; set; }
    public short? RegionInventoryVolume { get; set; }
    public short? RegionInventoryInTransit { get; set; }
    public short? RegionInventoryTotal { get; set; } //Calculated value.
    [NotMapped]
    public decimal? RegionInventoryMix { get; set; }
    /// <summary>
    /// Days Supply (RegionSales & Inventory)
    /// </summary>
    /// <Returns>Null means unable to calculate this.  Only applies to (RegionSales & Inventory)</Returns>
    ///// <Remarks>
    /// RegionInventoryAvgDOL - RegionSalesAvgDOL
    /// </Remarks>
    [NotMapped]
    [Obsolete("Not used in the current version of ValteFen", true)]
    public int? RegionSalesDOL_Diff { get; set; }
    /// <summary>
    /// $Letter$Number(threshold 1-9+)$, $ indicates no value, value will be null. 
    /// </summary>
    [NotMapped]
    public decimal? Region_Heat { get; set; }

    /// <summary>
    /// For future enhancements.
    /// </summary>
    public string? Attributes { get; set; }

    /// <summary>
    /// Calculated value.
    /// </summary>
    [NotMapped]
    public decimal? DealerInventoryMix { get; set; }
    /// <summary>
    /// This is not stored, so it is empty after loading from the database, unlike the stored
    /// market-area and region totals.
    /// </summary>
    [NotMapped]
    public short? DealerInventoryTotal { get; set; }
    [NotMapped]
    public decimal? MarketInventoryVarToStock { get; set; }
    /// <summary>
    /// How far from Target Mix is the calculated result.
    /// </summary>
    [NotMapped]
    public decimal? VarToTarget { get; set; }

    /// <summary>
    /// The hash uses only HashKey when it is set. HashKey has a public setter, so changing it while
    /// the record sits in a hash set or dictionary key leaves the entry unreachable. With HashKey
    /// null, every record hashes alike, so records that are equal by value still hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashKey?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// Null parts become empty text, so FamilySegment "A", SubCategory null and
    /// SubCategoryDescription "B" give "A  B" with two spaces.
    /// </summary>
    public override string ToString() => $"{FamilySegment} {SubCategory} {SubCategoryDescription}";
}

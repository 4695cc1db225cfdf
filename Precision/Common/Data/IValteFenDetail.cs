/*
 * Describes one row of sales and inventory figures at three levels: dealer, market area and
 * region. Each row is labelled by category, subcategory, family, vehicle and period, and carries
 * sort bytes and display hints. Most figures are nullable ints, so a missing value stays distinct
 * from zero; BSIndicator, BSPre, MasterDOL and TargetMix are nullable decimals.
 */
namespace Precision.Common.Data
{
	public interface IValteFenDetail
	{
		decimal? BSIndicator { get; set; }
		decimal? BSPre { get; set; }
		string Category { get; set; }
		/// <summary>
		/// The sort fields are bytes, so each sort position must fit in 0–255.
		/// </summary>
		byte CategorySort { get; set; }
		string CategoryCode { get; set; }
		string CategoryDescription { get; set; }
		string SubCategoryCode { get; set; }
		string SubCategory { get; set; }
		byte SubCategorySort { get; set; }
		string SubCategoryDescription { get; set; }
		byte ExistsInPeriods { get; set; }
		/// <summary>
		/// Use 'sort' values
		/// </summary>
		string CustomSort { get; set; }
		string DealerCode { get; set; }
		int DealerID { get; set; }
		/// <summary>
		/// The dealer level has no inventory Mix or Total and no Heat value, unlike the market area
		/// and region levels below.
		/// </summary>
		int? DealerInventoryAvgDOL { get; set; }
		int? DealerInventoryInTransit { get; set; }
		int? DealerInventoryVolume { get; set; }
		int? DealerSalesAvgDOL { get; set; }
		int? DealerSalesDOL_Diff { get; set; }
		int? DealerSalesMix { get; set; }
		int? DealerSalesTotal { get; set; }
		string Family { get; set; }
		string FamilyGroup { get; set; }
		string DataFormatLevel { set; get; }
		string HashKey { get; set; }
		int? MarketArea_Heat { get; set; }
		int? MarketAreaInventoryAvgDOL { get; set; }
		int? MarketAreaInventoryInTransit { get; set; }
		int? MarketAreaInventoryMix { get; set; }
		int? MarketAreaInventoryTotal { get; set; }
		int? MarketAreaInventoryVolume { get; set; }
		int? MarketAreaSalesAvgDOL { get; set; }
		int? MarketAreaSalesDOL_Diff { get; set; }
		int? MarketAreaSalesMix { get; set; }
		int? MarketAreaSalesTotal { get; set; }
		decimal? MasterDOL { get; set; }
		string Period { get; set; }
		int? Region_Heat { get; set; }
		int? RegionInventoryAvgDOL { get; set; }
		int? RegionInventoryInTransit { get; set; }
		int? RegionInventoryMix { get; set; }
		int? RegionInventoryTotal { get; set; }
		int? RegionInventoryVolume { get; set; }
		int? RegionSalesAvgDOL { get; set; }
		int? RegionSalesDOL_Diff { get; set; }
		int? RegionSalesMix { get; set; }
		int? RegionSalesTotal { get; set; }
		string CustomRowColor { get; set; }
		decimal? TargetMix { get; set; }
		string Vehicle { get; set; }

		/// <summary>
		/// Redeclaring Equals and GetHashCode here does not force implementers to override them,
		/// because System.Object's versions already satisfy the interface. Value equality exists
		/// only where a class overrides them.
		/// </summary>
		bool Equals(object obj);
		int GetHashCode();
	}
}

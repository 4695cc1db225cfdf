/*
 * Holds one category and subcategory row of summed sales and inventory totals for dealer, market
 * area and region, as plain public fields.
 */
namespace ValteFen.Compiler
{
    public class Mix_Totals
    {
        public string Category;
        public string SubCategory;
        public string JoinKey;
        public string SubCategoryDescription;
        /// <summary>
        /// Unassigned sums read as zero, not null.
        /// </summary>
        public decimal DealerSalesTotal_Sum;
        public decimal DealerInventoryTotal_Sum;
        public decimal MarketAreaSalesTotal_Sum;
        public decimal MarketAreaInventoryTotal_Sum;
        public decimal RegionSalesTotal_Sum;
        public decimal RegionInventoryTotal_Sum;
    }
}

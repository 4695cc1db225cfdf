/*
 * Holds context name strings as constants, so callers share one spelling for each context.
 */
namespace Precision.Common.Data
{
    public static class PimContextNames
    {
        public const string AppConfig = "Precision_App_Config";
        public const string ShortTermData = "Short_Term_Data";
        public const string ExtractHistory = "FAD_Extract_History";
        public const string InventoryReframing = "Lanromex_Inventory_Reframing";
    }
}

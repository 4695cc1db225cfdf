/*
 * Holds fixed lists of property names to leave out of bulk saves: one set for order details, one
 * for PIM properties, and their combination. Each getter builds a fresh list on every access.
 */
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.Data
{
    public static class BulkSavePropertiesToExclude
    {

        /// <summary>
        /// A new list is returned on each read, so a caller that adds or removes entries does not
        /// change what later callers get.
        /// </summary>
        public static List<string> ORDER_DETAILS => new()
        {
            "DetailsDownloadedOn",
            "WbdoCreatedDate2",
            "RetailCustomerName",
            "OptionIDs"
        };

        public static List<string> PIM_PROPERTIES => new()
        {
            "Body",
            "Engine",
            "MarketOffering",
            "OptionCodes",
            "Paint",
            "Pep",
            "Powertrain",
            "Transmission",
            "Trim",
            "Wheelbase"
        };

        /// <summary>
        /// Union drops duplicates and keeps order, so ORDER_DETAILS names come first, followed by
        /// the PIM names.
        /// </summary>
        public static List<string> PIM_PLUS_DETAILS => ORDER_DETAILS.Union(PIM_PROPERTIES).ToList();
    } 
}

/*
 * String constants for WBDO features, split into short name keys and code values.
 */
namespace Precision.Common.HttpClients.Wbdo
{
    public static class FeaturesMap
    {      

        /// <summary>
        /// Short lowercase name keys, two or three letters each.
        /// </summary>
        public static class Names
        {
            public const string body = "bd";
            public const string code = "cd";
            public const string engine = "eng";
            public const string transmission = "tx";
            public const string wheelBase = "wb";
        }

        /// <summary>
        /// Three-character code strings; some end in '-', and trim is "#T#".
        /// </summary>
        public static class Codes
        {
            public const string body = "YZU";
            public const string code = "YZA";
            public const string mOffer = "YZP";
            public const string engine = "EN-";
            public const string transmission = "TR-";
            public const string wheelBase = "A2W";
            /// <summary>
            /// Trucks have their own wheel base code, separate from wheelBase.
            /// </summary>
            public const string truck_wheelBase = "AA5";
            public const string paint = "PAA";
            public const string trim = "#T#";
            public const string catalog = "YZS";
            /// <summary>
            /// Numeric-looking codes are kept as strings to match the other codes.
            /// </summary>
            public const string orderNo = "655";
            public const string typeCode = "681";
            public const string priority = "692";
        }

    }
}

namespace Precision.Common.HttpClients.Wbdo
{    
    /// <summary>
    /// These map to the filter names used by the EU2 site
    /// </summary>
    public static class Filters
    {
        /// <summary>
        /// These values are placed in URLs already percent-encoded, so the %20 must not be encoded
        /// again.
        /// </summary>
        public const string Recommended = "RECOMMENDED";
        public const string AllUnscheduled = "ALL%20UNSCHEDULED";
        public const string NotRecommended = "NOT%20RECOMMENDED";
        public const string Orderable = "ORDERABLE";
        public const string All = "ALL";

    }
}

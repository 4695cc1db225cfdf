namespace Precision.Common.HttpClients
{
    /// <summary>
    /// Placeholder tokens that are substituted into URLs and bodies before sending. Renaming one
    /// breaks any template that uses it.
    /// </summary>
    public static class Keys
    {
        /// <summary>
        /// {Keys.Division}
        /// </summary>
        public const string Division = "«Division»";
        /// <summary>
        /// {Keys.Null}
        /// </summary>
        public const string Null = "«null»";
        /// <summary>
        /// {Keys.SalesCode}
        /// </summary>
        public const string SalesCode = "«DealerSalesCode»";
        /// <summary>
        /// {Keys.DealerCode}
        /// </summary>
        public const string DealerCode = "«DealerCode»";
        /// <summary>
        /// {Keys.BrandId}
        /// </summary>
        public const string BrandId = "«BrandId»";
        /// <summary>
        /// {Keys.Brand}
        /// </summary>
        public const string Brand = "«Brand»";
        /// <summary>
        /// {Keys.MarketId}
        /// </summary>
        public const string MarketId = "«Market»";
        /// <summary>
        /// {Keys.MarketShort}
        /// </summary>
        public const string MarketShort = "«MarketShort»";
        /// <summary>
        /// {Keys.UserName}
        /// </summary>
        public const string UserName = "«UserName»";
        /// <summary>
        /// {Keys.currentTs}
        /// </summary>
        public const string currentTs = "«currentTs»";
        /// <summary>
        /// {Keys.shortTs}
        /// </summary>
        public const string shortTs = "«shortTs»";
        /// <summary>
        /// {Keys.secondsTs}
        /// </summary>
        public const string secondsTs = "«secondsTs»";
        /// <summary>
        /// {Keys.MarketCode}
        /// </summary>
        public const string MarketCode = "«marketCode»";
        /// <summary>
        /// {Keys.IsLincoln}
        /// </summary>
        public const string IsLincoln = "«IsLincoln»";

        /// <summary>
        /// Unlike the others, this is a cache key and not a substitution token.
        /// </summary>
        public const string CacheDealersKey = "_AllDealers_";

        /// <summary>
        /// Has no doc comment like its neighbours, but is still a substitution token.
        /// </summary>
        public const string DivisionShort = "«DivisionShort»";

        /// <summary>
        /// {Keys.RegionCode}
        /// </summary>
        public const string RegionCode = "«RegionCode»";
    }
}

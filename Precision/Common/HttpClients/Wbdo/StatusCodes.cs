namespace Precision.Common.HttpClients.Wbdo
{
    /// <summary>
    /// Not to be presented to the end user
    /// </summary>
    public enum StatusCodes
    {
        /// <summary>
        /// Order status is internal only. NEW is 0 and the values are ordered by declaration.
        /// </summary>
        NEW = 0,
        UNSCHEDULED,
        SAVED
    }
}

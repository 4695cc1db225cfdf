namespace Precision.Common.Data
{
    /// <summary>
    /// Stored as short; negative values are failures, 10 and above end states without failure.
    /// </summary>
    public enum ResultCodes : short
    {
        StaleReport = -3,
        LoginFailed = -2,
        Failed = -1,
        Pending = 3,
        StartRequested = 4,
        Running = 5,
        DownloadingFile = 8,
        Success = 10,
        Skipped = 11, // no work to do
        RetryLater = 12 // conditions were impossible, try again later (typically for wbdo jobs)
    }
}

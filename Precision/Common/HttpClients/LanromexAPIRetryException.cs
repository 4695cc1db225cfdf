namespace Precision.Common.HttpClients;

public class LanromexAPIRetryException : Exception
{
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// Throw this when a special retry policy needs to be applied.
    /// </summary>
    /// <param name="Url"></param>
    /// <param name="message"></param>
    /// <param name="innerException"></param>
    public LanromexAPIRetryException(string Url, string message, Exception innerException = null) : base(message, innerException)
    {
        // Records the URL so a retry policy can tell which call failed.
        this.Url = Url;
    }
}

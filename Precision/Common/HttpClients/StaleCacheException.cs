namespace Precision.Common.HttpClients;

/// <summary>
/// The Cache is stale
/// </summary>
public class StaleCacheException : Exception
{
    /// <summary>
    /// Thrown when a cached value is too old to use.
    /// </summary>
    public StaleCacheException(string message) : base(message)
    {
    }
}

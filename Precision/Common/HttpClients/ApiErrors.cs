/*
 * Categories for the outcome of an API call; NoErrors is zero.
 */
namespace Precision.Common.HttpClients
{
    public enum ApiErrors
    {
        NoErrors=0,
        Failures = 1,
        ReAuthenticate = 2,
        Retryable = 3,
        Ignoreable = 4
    }     
}

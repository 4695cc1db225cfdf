/*
 * Names lifetime scopes; the lock providers bind cache entries to Auth.
 */
namespace Precision.Common.HttpClients
{
    public enum LifetimeName
    {
        Auth
    }
}

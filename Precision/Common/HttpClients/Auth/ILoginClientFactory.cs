using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Precision.Common.HttpClients.Auth
{
    /// <summary>
    /// Unfortunately, setting the Cookie header explicitly works the opposite of how we would want.
    /// Explicitly set values override ones stored in cookiecontainer.
    /// The Cookie header must be getting set before the Interceptors, otherwise we'd get both sets of values.
    /// The only way it seems we can effectively and dependably http requests through for the Login status check is to use separate 
    /// HttpClientInstances for this request only that does not have the interceptor attached neither the default Cookie handling
    ///
    /// THIS IS ONLY FEASIBLE FOR THE LOGIN STATUS/CHECK HttpRequest for the first page as there are some additional considerations for
    /// the xhrs and other individual pages that use their own dynamic csrf and cookie tokens
    /// </summary>
    public interface ILoginClientFactory
    {
        /// <summary>
        /// originatingRequest is the request that triggered the login check. The login client is
        /// built without the interceptor or the default cookie handling.
        /// </summary>
        ILoginHttpClient CreateLoginClient(int dealerId, HttpRequestMessage originatingRequest);
        /// <summary>
        /// Callers must dispose the returned state. Only the caller whose CanRun is true should run
        /// the login, and the rest wait for it.
        /// </summary>
        Task<ILockState> GetLoginStateOrWait(string authKey, CancellationToken cancellationToken);
    }
}

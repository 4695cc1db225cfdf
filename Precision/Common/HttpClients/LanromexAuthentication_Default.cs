using System.Diagnostics.CodeAnalysis;
using Precision.Common.HttpClients.Auth;
using Serilog;

namespace Precision.Common.HttpClients;

/// <summary>
/// LanromexAuthentication_Default implements the default Lanromex authentication strategy.
/// </summary>
[ExcludeFromCodeCoverage]
public class LanromexAuthentication_Default : LanromexAuthenticationStrategyBase
{
    /// <summary>
    /// Null until SetAuthenticationUrl runs, so GetAuthenticationUri returns null before that.
    /// </summary>
    private Uri authenticationUri;

    public LanromexAuthentication_Default() : base(Log.ForContext<LanromexAuthentication_Default>())
    {
    }

    /// <summary>
    /// Sets the authentication url.
    /// </summary>
    public override void SetAuthenticationUrl(string url)
    {
        // Throws on a malformed or relative URL.
        authenticationUri = new Uri(url);
    }

    /// <summary>
    /// Gets the authentication URL.
    /// </summary>
    public override Uri GetAuthenticationUri()
    {
        return authenticationUri;
    }

    /// <summary>
    /// Determines if this strategy can extract a token from the given response
    /// </summary>
    /// <param name="response">The HTTP response to check</param>
    /// <returns>True if this strategy can extract a token</returns>
    public override bool CanExtractToken(HttpResponseMessage response)
    {
        // This strategy never extracts a token, so processing always reports not handled.
        return false;
    }

    /// <summary>
    /// Processes the authentication response and extracts the token if present
    /// </summary>
    /// <param name="response">The HTTP response to process</param>
    /// <param name="authKey">Authentication key for token storage</param>
    /// <param name="tokenStore">Token store for saving extracted tokens</param>
    /// <returns>True if this strategy handled the response, false otherwise</returns>
    public override Task<bool> ProcessAuthenticationResponseAsync(
        HttpResponseMessage response,
        string authKey,
        ITokenStore tokenStore)
    {
        // Always false, leaving any token handling to other code.
        return Task.FromResult(false);
    }

    /// <summary>
    /// Adds the auth header to the request.  some strategies will not use the parameter
    /// </summary>
    /// <param name="request"></param>
    public override void AddAuthHeader(HttpRequestMessage request, ITokenStore tokenStore)
    {
    }
}

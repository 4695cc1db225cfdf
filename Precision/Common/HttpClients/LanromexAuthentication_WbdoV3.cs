using System.Diagnostics.CodeAnalysis;
using Precision.Common.HttpClients.Auth;
using Serilog;

namespace Precision.Common.HttpClients;

/// <summary>
/// LanromexAuthentication_WbdoV3 implementation using the base authentication strategy.
/// Responsible for URI generation and response processing specific to the Wbdo v3 endpoints.
/// </summary>
[ExcludeFromCodeCoverage]
public class LanromexAuthentication_WbdoV3 : LanromexAuthenticationStrategyBase
{
    public LanromexAuthentication_WbdoV3() : base(Log.ForContext<LanromexAuthentication_WbdoV3>())
    {
    }

    /// <summary>
    /// Gets the authentication URI for WbdoV3 authentication
    /// </summary>
    public override Uri GetAuthenticationUri()
    {
        return new Uri("https://www.ordermanagement.dealerconnection.com/soms/api/security/v1/token.do");
    }

    /// <summary>
    /// Determines if this strategy can extract a token from the given response
    /// </summary>
    public override bool CanExtractToken(HttpResponseMessage response)
    {
        // Any URI containing "token.do" qualifies, anywhere in it.
        return response.RequestMessage?.RequestUri?.AbsoluteUri?.Contains("token.do") ?? false;
    }

    /// <summary>
    /// Processes the authentication response and extracts the token if present
    /// </summary>
    public override async Task<bool> ProcessAuthenticationResponseAsync(
        HttpResponseMessage response,
        string authKey,
        ITokenStore tokenStore)
    {
        if (!CanExtractToken(response))
        {
            return false;
        }

        try
        {
            // Extract token from response content (specific to WbdoV3)
            var responseBody = await response.Content.ReadAsStringAsync();

            // A body starting with "<" is taken as an HTML page, not a token, so nothing is
            // stored.
            if (responseBody.StartsWith('<'))
            {
                return false;
            }

            // Logs only the first ten characters of the token.
            log.Debug("Extracted Wbdo token: {TokenStart}...", responseBody.Length > 10 ? responseBody.Substring(0, 10) + "..." : responseBody);

            // Store the token - WbdoV3 typically uses the full response body as the token
            var ttl = TimeSpan.FromMinutes(30);
            tokenStore.StoreToken(authKey, $"Bearer {responseBody}", ttl);
            return true;
        }
        catch (Exception ex)
        {
            log.Error(ex, "Error processing Wbdo authentication response");
            return false;
        }
    }
}

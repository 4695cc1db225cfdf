using System.Diagnostics.CodeAnalysis;
using Precision.Common.HttpClients.Auth;
using Serilog;

namespace Precision.Common.HttpClients;

/// <summary>
/// LanromexAuthentication_CanadaOrderPricingGuides implementation using the base authentication strategy.
/// Responsible for URI generation and response processing specific to the order pricing guides endpoints.
/// </summary>
[ExcludeFromCodeCoverage]
public class LanromexAuthentication_CanadaOrderPricingGuides : LanromexAuthenticationStrategyBase
{
    private const string AUTHORIZE_ENDPOINT = "https://corp.sts.lanromex.com/adfs/oauth2/authorize/wia";
    private const string CLIENT_ID = "YOUR_OPG_CLIENT_ID";
    private const string RESOURCE = "urn:opg:resource:web_opg_gcp:prod";
    private const string RESPONSE_TYPE = "token";
    private const string REDIRECT_PATH = "https://www.orderpricingguides.dealerconnection.com/oauth";

    public LanromexAuthentication_CanadaOrderPricingGuides() : base(Log.ForContext<LanromexAuthentication_CanadaOrderPricingGuides>())
    {
    }

    /// <summary>
    /// Gets the authentication URI for order pricing guides authentication
    /// </summary>
    public override Uri GetAuthenticationUri()
    {
        // Only the redirect is escaped; the other values are assumed to be safe in a query string.
        return new Uri($"{AUTHORIZE_ENDPOINT}?client_id={CLIENT_ID}&resource={RESOURCE}&response_type={RESPONSE_TYPE}&redirect_uri={Uri.EscapeDataString(REDIRECT_PATH)}");
    }

    /// <summary>
    /// Determines if this strategy can extract a token from the given response
    /// </summary>
    public override bool CanExtractToken(HttpResponseMessage response)
    {
        // Compares the redirect against the request URI as a base, not an exact match.
        var result = response.RequestMessage?.RequestUri.IsBaseOf(new Uri(REDIRECT_PATH)) ?? false;
        log.Debug("CanExtractToke returned {b} Uri={uri}", result, response.RequestMessage?.RequestUri?.GetLeftPart(UriPartial.Path));
        return result;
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
            var requestUri = response.RequestMessage!.RequestUri;
            log.Debug("Processing Canada OPG OAuth response from URI: {Uri}", requestUri!.GetLeftPart(UriPartial.Path));

            // The token arrives in the fragment; turning "#" into "?&" lets the query parser read
            // it.
            var queryParams = new Uri(requestUri!.ToString().Replace("#", "?&")).ExtractQueryString();

            if (queryParams.TryGetValue("access_token", out var accessToken) &&
                queryParams.TryGetValue("expires_in", out var expiresIn))
            {
                log.Debug("Found access token, expires in {ExpiresIn} seconds", expiresIn);

                // Throws on a non-numeric value, which the catch turns into false.
                var expiresInSeconds = int.Parse(expiresIn);
                // Stores the token 30 seconds short of the reported life, so 3600 becomes 3570
                // seconds.
                tokenStore.StoreToken(authKey, $"Bearer {accessToken}", TimeSpan.FromSeconds(expiresInSeconds - 30));
                return true;
            }

            log.Warning("Failed to extract access token from Canada OPG response");
            return false;
        }
        catch (Exception ex)
        {
            log.Error(ex, "Error processing Canada OPG authentication response");
            return false;
        }
    }
}

/*
 * Authenticates against the Maps site with an OAuth request for an ID token and an access token,
 * built by the base class's CreateOAuthUri. ProcessAuthenticationResponseAsync accepts a response
 * only when CanExtractToken sees the callback path. It then parses access_token and expires_in
 * from the fragment and stores a Bearer value under authKey. The method is synchronous: it wraps
 * each result in Task.FromResult and logs failures instead of throwing.
 */
using System.Diagnostics.CodeAnalysis;
using Precision.Common.HttpClients.Auth;
using Serilog;

namespace Precision.Common.HttpClients;

/// <summary>
/// LanromexAuthentication_Maps implementation using the base authentication strategy.
/// </summary>
[ExcludeFromCodeCoverage]
public class LanromexAuthentication_Maps : LanromexAuthenticationStrategyBase
{
    private const string AUTHORIZE_ENDPOINT = "https://corp.sts.lanromex.com/adfs/oauth2/authorize";
    private const string CLIENT_ID = "YOUR_MAPS_CLIENT_ID";
    private const string RESOURCE = "urn:rrdealerportal:resource:web_rapidreplenishmentdealerportal:prod";
    private const string RESPONSE_TYPE = "id_token+token";
    private const string REDIRECT_URL = "https://map.lanromex.com/oauth-callback";

    public LanromexAuthentication_Maps() : base(Log.ForContext<LanromexAuthentication_Maps>())
    {
    }

    /// <summary>
    /// Gets the authentication URI for Maps authentication
    /// </summary>
    public override Uri GetAuthenticationUri()
    {
        return CreateOAuthUri(AUTHORIZE_ENDPOINT, CLIENT_ID, RESOURCE, RESPONSE_TYPE, REDIRECT_URL);
    }

    /// <summary>
    /// Determines if this strategy can extract a token from the given response
    /// </summary>
    public override bool CanExtractToken(HttpResponseMessage response)
    {
        // Compares the path alone and case-sensitively. Any host's /oauth-callback matches,
        // /oauth-callback/ does not, and a missing request message or URI gives false.
        var result = response.RequestMessage?.RequestUri?.AbsolutePath == "/oauth-callback";
        log.Debug("CanExtractToke returned {b} Uri={uri}", result, response.RequestMessage?.RequestUri?.GetLeftPart(UriPartial.Path));
        return result;
    }

    /// <summary>
    /// Processes the authentication response and extracts the token if present
    /// </summary>
    public override Task<bool> ProcessAuthenticationResponseAsync(
        HttpResponseMessage response,
        string authKey,
        ITokenStore tokenStore)
    {
        if (!CanExtractToken(response))
        {
            return Task.FromResult(false);
        }

        try
        {
            var requestUri = response.RequestMessage!.RequestUri;
            log.Debug("Processing OAuth response from URI: {Uri}", requestUri!.GetLeftPart(UriPartial.Path));

            // A callback such as "/oauth-callback#id_token=x&access_token=abc&expires_in=3600" is
            // rewritten to "/oauth-callback?&id_token=x&access_token=abc&expires_in=3600" so
            // ExtractQueryString can read the fragment values.
            var queryParams = new Uri(requestUri!.ToString().Replace("#", "?&")).ExtractQueryString();

            if (queryParams.TryGetValue("access_token", out var accessToken) &&
                queryParams.TryGetValue("expires_in", out var expiresIn))
            {
                log.Debug("Found access token, expires in {ExpiresIn} seconds", expiresIn);

                // The token is kept 30 seconds less than reported, so 3600 becomes 3570. A
                // non-numeric expires_in throws in int.Parse and ends in the catch, which returns
                // false.
                var expiresInSeconds = int.Parse(expiresIn);
                tokenStore.StoreToken(authKey, $"Bearer {accessToken}", TimeSpan.FromSeconds(expiresInSeconds - 30));
                return Task.FromResult(true);
            }

            log.Warning("Failed to extract access token from response");
            return Task.FromResult(false);
        }
        catch (Exception ex)
        {
            log.Error(ex, "Error processing authentication response");
            return Task.FromResult(false);
        }
    }
}

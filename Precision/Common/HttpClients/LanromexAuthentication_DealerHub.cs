/*
 * Authenticates against DealerHub with the OAuth implicit flow, where the token comes back in the
 * URL fragment. GetAuthenticationUri passes fixed constants to the base class's CreateOAuthUri.
 * ProcessAuthenticationResponseAsync first checks CanExtractToken, then reads access_token and
 * expires_in from the fragment and stores a Bearer value in the ITokenStore under authKey. Every
 * failure is logged and returned as false rather than thrown.
 */
using System.Diagnostics.CodeAnalysis;
using Precision.Common.HttpClients.Auth;
using Serilog;

namespace Precision.Common.HttpClients;

/// <summary>
/// LanromexAuthentication_DealerHub implementation using the base authentication strategy.
/// Responsible for URI generation and response processing specific to DealerHub.
/// https://www.dealerhub.lanromex.com/ 
/// </summary>
[ExcludeFromCodeCoverage]
public class LanromexAuthentication_DealerHub : LanromexAuthenticationStrategyBase
{
    private const string AUTHORIZE_ENDPOINT = "https://corp.sts.lanromex.com/adfs/oauth2/authorize";
    private const string CLIENT_ID = "YOUR_DEALERHUB_CLIENT_ID";
    private const string RESOURCE = "urn:dealerhub:resource:web_dealerhub_ui:prod";
    private const string RESPONSE_TYPE = "token+id_token";
    private const string REDIRECT_PATH = "https://www.dealerhub.lanromex.com/oauth/redirect";

    public LanromexAuthentication_DealerHub() : base(Log.ForContext<LanromexAuthentication_DealerHub>())
    {
    }

    /// <summary>
    /// Gets the authentication URI for DealerHub authentication
    /// </summary>
    public override Uri GetAuthenticationUri()
    {
        return CreateOAuthUri(AUTHORIZE_ENDPOINT, CLIENT_ID, RESOURCE, RESPONSE_TYPE, REDIRECT_PATH);
    }

    /// <summary>
    /// Determines if this strategy can extract a token from the given response
    /// </summary>
    public override bool CanExtractToken(HttpResponseMessage response)
    {
        var url = response.RequestMessage?.RequestUri?.AbsoluteUri;

        // Only a URI containing the literal "#access_token=" counts, so the access token must be
        // the first entry in the fragment. A missing request message or URI gives false.
        return url != null && url.Contains("#access_token=");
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
            log.Debug("Processing DealerHub OAuth response from URI: {Uri}", requestUri!.GetLeftPart(UriPartial.Path));

            // Turns the fragment into a query string so ExtractQueryString can read it. For
            // example, ".../oauth/redirect#access_token=abc&expires_in=3600" becomes
            // ".../oauth/redirect?&access_token=abc&expires_in=3600".
            var queryParams = new Uri(requestUri!.ToString().Replace("#", "?&")).ExtractQueryString();

            if (queryParams.TryGetValue("access_token", out var accessToken) &&
                queryParams.TryGetValue("expires_in", out var expiresIn))
            {
                log.Debug("Found access token, expires in {ExpiresIn} seconds", expiresIn);

                // The value is saved as a ready-made Bearer header with 30 seconds cut from its
                // lifetime, so expires_in=3600 gives 3570 seconds. A non-numeric expires_in makes
                // int.Parse throw, and the catch turns that into false.
                var expiresInSeconds = int.Parse(expiresIn);
                tokenStore.StoreToken(authKey, $"Bearer {accessToken}", TimeSpan.FromSeconds(expiresInSeconds - 30));
                return true;
            }

            log.Warning("Failed to extract access token from DealerHub response");
            return false;
        }
        catch (Exception ex)
        {
            log.Error(ex, "Error processing DealerHub authentication response");
            return false;
        }
    }
}

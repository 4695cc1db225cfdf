using System.Net;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Precision.Common.HttpClients;
using Precision.Common.HttpClients.Auth;
using Precision.Common.HttpClients.Wbdo;
using Precision.Common.Slack;
using WbdoStandIn;
using Xunit;

namespace Posh.Tests;

public sealed class WbdoHttpClientTests : IDisposable
{
    readonly string directory = Directory.CreateTempSubdirectory("wbdo").FullName;
    readonly WbdoStandInServer server;

    public WbdoHttpClientTests() => server = new WbdoStandInServer(directory);

    public void Dispose()
    {
        server.Dispose();
        Directory.Delete(directory, true);
    }

    /// <summary>App.ConfigureServices' registration, with the API's address at the stand-in.</summary>
    ServiceProvider BuildServices(Func<HttpMessageHandler> primaryHandler = null)
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Wbdo:Url"] = server.BaseUrl,
        }).Build();
        var services = new ServiceCollection().AddSingleton<IConfiguration>(config);
        // AddWbdoHttpClient returns the HTTP client builder, so its primary handler can be
        // replaced below.
        var builder = services.AddSlackHttpClient(config).AddWbdoHttpClient();
        if (primaryHandler != null)
            builder.ConfigurePrimaryHttpMessageHandler(primaryHandler);
        return services.BuildServiceProvider();
    }

    // The URL WbdoDownloader.DownloadVinZipFile builds for division F and dealer 12345.
    static string ReportUrl(string code) =>
        $"api/dashboard/v1/sales-code/{code}/get-reports.do?reportUrl=https%3A%2F%2Fapi.int.mss.lanromex.com%2Fog-services%2Fapi%2Freports%2Fvindetailsreport%2Fallvehicleline%3FdealerId%3D{code}";

    [Fact]
    public async Task A_dealer_report_zip_downloads_through_the_registered_client()
    {
        var zip = new byte[] { 0x50, 0x4B, 5, 6, 1, 2, 3 };
        File.WriteAllBytes(Path.Combine(directory, "F12345.zip"), zip);
        using var services = BuildServices();
        var wbdo = services.GetRequiredService<IWbdoHttpClient>();

        using var response = await wbdo.GetResponseAsync(ReportUrl("F12345"), 7, "12345");
        using var unknown = await wbdo.GetResponseAsync(ReportUrl("F99999"), 7, "99999");

        Assert.True(response.IsSuccessStatusCode);
        Assert.Equal(zip, await response.Content.ReadAsByteArrayAsync());
        // An unknown code gives a non-success response, not an exception.
        Assert.False(unknown.IsSuccessStatusCode);
    }

    [Fact]
    public async Task Logout_ends_the_dealers_cookies_and_error_pages_become_the_APIs_messages()
    {
        using var services = BuildServices();
        var wbdo = services.GetRequiredService<IWbdoHttpClient>();
        var cookies = services.GetRequiredService<DealerCookieProvider>();
        // Cookies are stored under a key built from the number 7 and the server's base URL, and
        // the same key reads them back here.
        var key = 7.CreateAuthHeaderKey(server.BaseUrl);

        // The request's cookie is stored under 7, so the store holds one cookie. Logout for 8
        // leaves it, and Logout for 7 clears it.
        using (await wbdo.GetResponseAsync(ReportUrl("F12345"), 7, "12345", new[] { new Cookie("session", "abc", "/", "127.0.0.1") })) { }
        Assert.Equal(1, cookies.GetOrCreate(key).Count);
        wbdo.Logout(8, "127.0.0.1");
        Assert.Equal(1, cookies.GetOrCreate(key).Count);
        wbdo.Logout(7, "127.0.0.1");
        Assert.Equal(0, cookies.GetOrCreate(key).Count);

        // An HTML error page: a POST gets it back as the error message of a response envelope,
        // a GET as the exception's message.
        var posted = JsonConvert.DeserializeObject<LanromexAPI_Response<object>>(await wbdo.PostAsync("api/orders/v1/list.do", "{}", 7, "12345"));
        Assert.StartsWith("No report for /soms/api/orders/v1/list.do", posted.ErrorMessage);
        var got = await Assert.ThrowsAsync<LanromexAPIException>(() => wbdo.GetAsync("api/orders/v1/list.do", 7, "12345"));
        Assert.StartsWith("No report for /soms/api/orders/v1/list.do", got.Message);
    }

    [Fact]
    public async Task An_HTTP_451_from_the_API_is_thrown_whatever_the_body()
    {
        // Every request gets 451 with a JSON body of an empty object, so the exception comes from
        // the status alone.
        using var services = BuildServices(() => new StatusHandler(HttpStatusCode.UnavailableForLegalReasons));
        var wbdo = services.GetRequiredService<IWbdoHttpClient>();

        await Assert.ThrowsAsync<LanromexAPIException>(() => wbdo.PostAsync("api/orders/v1/list.do", "{}", 7, "12345"));
    }

    [Fact]
    public void The_feature_hash_holds_fleet_options_and_an_entity_copy_keeps_a_retail_division()
    {
        static ConfigForExistResponse Reply() => new()
        {
            ConfigDetails = new OrderConfiguration
            {
                Pep = { new Feature { id = "300A", State = "SELECTED" } },
                FleetOptions = { new Feature { id = "FLT", State = "SELECTED" } },
            }
        };
        var reply = Reply();
#pragma warning disable CS0618 // read first, as SetOptions' fallback does
        // The selected fleet option is not among the saveable features. This property is read
        // before GetFeatureHash is called on the same reply, and the hash still has to match a
        // fresh reply's.
        Assert.DoesNotContain(reply.AllSaveableFeatures, x => x.id == "FLT");
#pragma warning restore CS0618
        Assert.Equal(Reply().GetFeatureHash(), reply.GetFeatureHash());

        var retail = CreateConfigRequestFactory.Requests.StandardRequest().AsRetail();
        // The entity change request made from a retail request carries a null Division.
        Assert.Null(CreateConfigRequestFactory.Requests.ToEntityChangeRequest(retail).Division);
    }

    /// <summary>
    /// Answers every request with the given status and a JSON body of an empty object, with no
    /// network call.
    /// </summary>
    sealed class StatusHandler(HttpStatusCode status) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent("{}") });
    }
}

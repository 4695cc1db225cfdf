// Stand-in for the dealer-ordering web API, which cannot be reached here (its sign-in is not
// rebuilt). An HttpListener on 127.0.0.1 (a free port) answers
//   GET {BaseUrl}api/dashboard/v1/sales-code/{salesCode}/get-reports.do?reportUrl=…
// with the file {salesCode}.zip of its folder (one zip may hold both the ValteFen and the VIN
// report entries), and anything else with 404 and an HTML error page, as the site does.
// Point the client at it with the setting Wbdo:Url = BaseUrl.
//   dotnet run --project stubs/WbdoStandIn -- <folder>
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace WbdoStandIn;

public sealed class WbdoStandInServer : IDisposable
{
    readonly HttpListener listener = new();
    readonly string directory;

    public string BaseUrl { get; }

    public WbdoStandInServer(string directory)
    {
        this.directory = directory;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/soms/";
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var match = Regex.Match(context.Request.Url!.AbsolutePath, @"^/soms/api/dashboard/v1/sales-code/(\w+)/get-reports\.do$");
            var zip = match.Success ? Path.Combine(directory, match.Groups[1].Value + ".zip") : null;
            if (context.Request.HttpMethod == "GET" && File.Exists(zip))
            {
                context.Response.ContentType = "application/zip";
                await using var file = File.OpenRead(zip);
                await file.CopyToAsync(context.Response.OutputStream);
            }
            else
            {
                context.Response.StatusCode = 404;
                context.Response.ContentType = "text/html";
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(
                    "<html><body><div>No report for <span>" + context.Request.Url.AbsolutePath + "</span></div></body></html>"));
            }
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}

// Stand-in for the Slack Web API, which cannot be reached here. An HttpListener on 127.0.0.1 (a
// free port) answers the calls the program makes and keeps what it received:
//   chat.postMessage              -> ok with a new ts, or ok:false channel_not_found for a channel it doesn't know
//   files.getUploadURLExternal    -> an upload URL on this server and a file id
//   POST {upload URL}             -> keeps the bytes
//   files.completeUploadExternal  -> ok for the file ids it handed out; keeps the request (channel, thread)
// Point the client at it with the setting Slack:Url = BaseUrl.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SlackStandIn;

public sealed class SlackStandInServer : IDisposable
{
    readonly HttpListener listener = new();
    readonly HashSet<string> channels;
    int next;

    public string BaseUrl { get; }
    public List<JObject> Messages { get; } = new();
    public Dictionary<string, byte[]> Uploads { get; } = new();
    public List<string> CompletedFiles { get; } = new();
    public List<JObject> Completions { get; } = new();

    public SlackStandInServer(params string[] channels)
    {
        this.channels = new HashSet<string>(channels);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUrl = $"http://127.0.0.1:{port}/api/";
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
            using var body = new MemoryStream();
            await context.Request.InputStream.CopyToAsync(body);
            var reply = Answer(context.Request.Url!.AbsolutePath, body.ToArray());
            var bytes = Encoding.UTF8.GetBytes(reply.ToString());
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    JObject Answer(string path, byte[] body)
    {
        lock (this)
        {
            switch (path)
            {
                case "/api/chat.postMessage":
                    var message = JObject.Parse(Encoding.UTF8.GetString(body));
                    Messages.Add(message);
                    if (!channels.Contains((string)message["channel"]!))
                        return new JObject { ["ok"] = false, ["error"] = "channel_not_found" };
                    return new JObject { ["ok"] = true, ["channel"] = message["channel"], ["ts"] = $"1700000000.{++next:D6}" };
                case "/api/files.getUploadURLExternal":
                    var id = $"F{++next}";
                    Uploads[id] = Array.Empty<byte>();
                    return new JObject { ["ok"] = true, ["upload_url"] = $"{BaseUrl.Replace("/api/", "/upload/")}{id}", ["file_id"] = id };
                case "/api/files.completeUploadExternal":
                    var completion = JObject.Parse(Encoding.UTF8.GetString(body));
                    var ids = completion["files"]!.Select(x => (string)x["id"]!).ToArray();
                    if (ids.Any(x => !Uploads.ContainsKey(x)))
                        return new JObject { ["ok"] = false, ["error"] = "file_not_found" };
                    CompletedFiles.AddRange(ids);
                    Completions.Add(completion);
                    return new JObject { ["ok"] = true };
                default:
                    if (path.StartsWith("/upload/") && Uploads.ContainsKey(path[8..]))
                    {
                        Uploads[path[8..]] = body;
                        return new JObject { ["ok"] = true };
                    }
                    return new JObject { ["ok"] = false, ["error"] = "unknown_method" };
            }
        }
    }

    public void Dispose() => listener.Close();
}

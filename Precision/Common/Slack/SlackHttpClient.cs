/*
 * Wraps an HttpClient whose base address and bearer header are set by the caller, and posts to
 * Slack's Web API by relative method names. Text, single composition objects and prebuilt JSON all
 * go through SendSlackMessage, which posts to chat.postMessage and returns the ts of the posted
 * message, or null on failure. Files go through a three-step external upload: ask for an upload
 * address, post the bytes there, then complete the upload to share the file into a channel and
 * thread. Both send paths log and swallow exceptions, so callers see null or a normal return
 * rather than a throw.
 */
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Precision.Common.Slack.Composition;

namespace Precision.Common.Slack;

public class SlackHttpClient: ISlackHttpClient
{
    private readonly HttpClient _HttpClient;
    private readonly ILogger log;
    private readonly SlackCachedMessage? _cachedMessage;

    /// <summary>
    /// The cached message is handed to every builder this client creates, so those builders share
    /// one main thread; log may be null, since every use goes through ?. or a null check.
    /// </summary>
    public SlackHttpClient(HttpClient client, ILogger<SlackHttpClient> log, SlackCachedMessage? message = null)
    {
        _cachedMessage = message;
        this.log = log;
        _HttpClient = client;
    }

    public SlackMessageBuilder NewMessage(string channel)
    {
        return new SlackMessageBuilder(this, channel, _cachedMessage);
    }

    /// <summary>
    /// Builds the same builder as the public overload, returned as the interface type for callers
    /// holding ISlackHttpClient.
    /// </summary>
    ISlackMessageBuilder ISlackHttpClient.NewMessage(string channel)
    {
        return new SlackMessageBuilder(this, channel, _cachedMessage);
    }

    /// <summary>
    /// Sends a message composition block - always sends as rawtext
    /// https://api.slack.com/messaging/composing/layouts#adding-rich-content-blocks-within-a-section-block
    /// </summary>
    /// <param name="channel">use channel name or the id (which is better) use a large ID from a link in slack to send a message to a user directly</param>
    /// <param name="message"></param>
    /// <returns>the new threadId</returns>
    public async Task<string?> SendMessage(string channel, ICompositionObject message, string? threadTs = null)
    {
        // Newtonsoft keeps null members, so a top-level post still carries thread_ts as null; the
        // anonymous member names become the JSON keys.
        var payload = new
        {
            channel,
            thread_ts = threadTs,
            blocks = message
        };

        var content = JsonConvert.SerializeObject(payload);
        return await SendSlackMessage(content, threadTs);
    }


    /// <summary>
    /// Same payload shape as SendMessage, but the content goes under text instead of blocks.
    /// </summary>
    public async Task<string?> SendText(string channel, string message, string? threadTs = null)
    {
        var payload = new
        {
            channel,
            thread_ts = threadTs,
            text = message
        };

        var content = JsonConvert.SerializeObject(payload);
        return await SendSlackMessage(content, threadTs);
    }


    async Task ISlackHttpClient.AttachMessageAsFile(string channel, string? thread_ts, string stackTrace)
    {
        // Sends the text as StackTrace.txt in the given channel and thread, leaving Title and
        // Comment null.
        await SendFile(new FileAttachment
        {
            Channel = channel,
            Thread = thread_ts,
            Content = stackTrace,
            FileName = "StackTrace.txt"
        });
    }

    public async Task SendFile(FileAttachment attachment)
    {
        try
        {
            // The length sent is the UTF-8 byte count of the same bytes that are uploaded: "héllo"
            // is 5 characters but 6 bytes, so 6 is sent.
            var fileContentBytes = Encoding.UTF8.GetBytes(attachment.Content);
            var contentLength = fileContentBytes.Length;
            
            var payload = new
            {
                filename = attachment.FileName,
                length = contentLength
            };
            
            // 1. Get Upload URL
            var getUploadUrlContent = new StringContent(JsonConvert.SerializeObject(payload),
                Encoding.UTF8, "application/json");
            // A non-2xx status throws into the catch below, so neither later step runs.
            var urlUploadResponse = await _HttpClient.PostAsync("files.getUploadURLExternal", getUploadUrlContent);
            urlUploadResponse.EnsureSuccessStatusCode();


            var urlResponse = JsonConvert.DeserializeObject<UploadUrlResponse>(await urlUploadResponse.Content.ReadAsStringAsync());
            var uploadUrl = urlResponse.UploadUrl;
            var fileId = urlResponse.FileId; 
            
            // 2. Upload File to the provided URL
            using (var formContent = new MultipartFormDataContent())
            {
                var fileContent = new ByteArrayContent(fileContentBytes);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                formContent.Add(fileContent, "file", attachment.FileName);
                // An absolute uploadUrl overrides the client's BaseAddress; the bytes go as a
                // single multipart part named file.
                var uploadResponse = await _HttpClient.PostAsync(uploadUrl, formContent);
                uploadResponse.EnsureSuccessStatusCode();
            }
            
            //3. Notify Slack of the completed upload, which shares the file to the channel and thread
            var formData = new
            {
                files = new [] {new {id= fileId, title = attachment.Title}},
                channel_id = attachment.Channel,
                thread_ts = attachment.Thread,
                initial_comment = attachment.Comment
            };
        
            // Step 3 posts JSON with the file id and title as a one-item files array plus
            // channel_id, thread_ts and initial_comment; unset members are sent as null.
            StringContent confirmUploadContent = new(JsonConvert.SerializeObject(formData),
                Encoding.UTF8, "application/json");

            var confirmUploadResponse = await _HttpClient.PostAsync("files.completeUploadExternal", confirmUploadContent);
            confirmUploadResponse.EnsureSuccessStatusCode();
        }
        catch (Exception e)
        {
            // A failure in any of the three steps is only logged, so the caller's await completes
            // normally and cannot tell whether the file arrived.
            log?.LogError(e, "Failed to attach file to slack message");
        }
    }

    public async Task<string?> SendSlackMessage(string json, string? threadTs = null)
    {
        StringContent content = new(json, Encoding.UTF8, "application/json");
        try
        {
            // An HTTP error status throws into the catch, so the method returns null instead of a
            // ts.
            var response = await _HttpClient.PostAsync("chat.postMessage", content);
            response.EnsureSuccessStatusCode();
            var slackResponse = await response.Content.ReadAsStringAsync();

            var result = JsonConvert.DeserializeObject<SlackResponse>(slackResponse);

            // Slack can answer 200 with ok false; that case is logged with the raw body but not
            // treated as an error, and whatever Ts was parsed is still returned.
            if (result.Ok == "false" && log != null)
                log.LogError("Slack sent faliure response!\r\n{txt}", slackResponse);
            return result.Ts;
        }
        catch (Exception e)
        {
            log?.LogError(e, "SendSlackMessage Failed!");
        }

        return null;
    }

    private class SlackResponse
    {
        public string? Ok { get; set; }
        public string? Error { get; set; }
        public string? Ts { get; set; }
    }
}

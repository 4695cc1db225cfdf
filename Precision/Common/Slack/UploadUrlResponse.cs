/*
 * Maps the upload_url and file_id fields of the upload-address response.
 */
using Newtonsoft.Json;

namespace Precision.Common.Slack;

public class UploadUrlResponse
{
    [JsonProperty("upload_url")]
    public string UploadUrl { get; set; }

    [JsonProperty("file_id")]
    public string FileId { get; set; }
}

/*
 * Holds the details of a file to share in Slack and can flatten them into form fields, where each
 * non-empty property becomes one entry under a fixed form name.
 */
namespace Precision.Common.Slack;

public class FileAttachment
{
    public string? Channel { get; set; }
    public string? Content { get; set; }
    public string? Title { get; set; }
    public string? Thread { get; set; }
    public string? FileName { get; set; }
    public string? FileType { get; set; }
    public string? Comment { get; set; }

    public Dictionary<string, string> ToFormData()
    {
        // Null and empty values are skipped alike; for example, setting only Channel and Content
        // gives exactly two entries, channels and content.
        var dict = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(Channel)) dict.Add("channels", Channel);
        if (!string.IsNullOrEmpty(Content)) dict.Add("content", Content);
        if (!string.IsNullOrEmpty(Title)) dict.Add("title", Title);
        if (!string.IsNullOrEmpty(Thread)) dict.Add("thread_ts", Thread);
        if (!string.IsNullOrEmpty(FileName)) dict.Add("filename", FileName);
        if (!string.IsNullOrEmpty(FileType)) dict.Add("fileType", FileType);
        if (!string.IsNullOrEmpty(Comment)) dict.Add("initial_comment", Comment);
        return dict;
    }
}

namespace Precision.Common.Slack;

/// <summary>
/// Bound from the "Slack" configuration section: the API base address (Slack's when not set) and
/// the bot token.
/// </summary>
public class SlackOptions
{
    public const string ConfigName = "Slack";
    
    public string Url { get; set; }
    public string Token { get; set; }
}

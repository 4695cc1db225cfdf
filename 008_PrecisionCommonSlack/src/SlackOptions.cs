namespace Precision.Common.Slack;

/// <summary>
/// Bound from the "Slack" configuration section. Only Token is read by the shown code.
/// </summary>
public class SlackOptions
{
    public const string ConfigName = "Slack";
    
    public string Url { get; set; }
    public string Token { get; set; }
}

using Polly;
using Precision.Common.Slack;
using Serilog;

namespace Precision.Common.HttpClients.Policies
{
    /// <summary>
    /// Puts the calling client's logger and Slack client on a Polly execution context, for the
    /// policies to log and alert with.
    /// </summary>
    public static class ContextExtensions
    {
        public const string LoggerKey = "Logger";
        public const string SlackKey = "Slack";

        public static Context WithLogger(this Context context, ILogger logger)
        {
            context[LoggerKey] = logger;
            return context;
        }

        public static Context WithSlack(this Context context, ISlackHttpClient slack)
        {
            context[SlackKey] = slack;
            return context;
        }
    }
}

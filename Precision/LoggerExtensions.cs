/*
 * Logs an error with the calling member name, file path and line number. The compiler supplies
 * these through the Caller attributes, and they stay pushed on Serilog's LogContext only around
 * that one Error call.
 */
using Serilog.Context;
using System.Runtime.CompilerServices;

namespace Precision;
public static class LoggerExtensions
{
    public static void LogAppError<T>(this Serilog.ILogger logger, Exception exception, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
    {
        using (LogContext.PushProperty("MemberName", memberName))
        using (LogContext.PushProperty("FilePath", sourceFilePath))
        using (LogContext.PushProperty("LineNumber", sourceLineNumber))
        {
            logger.Error(exception, message);
        }
    }
}

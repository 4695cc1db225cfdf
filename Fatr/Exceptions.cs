/*
 * Four exception types that carry only a message, so callers can tell stale, missing, delayed and
 * skipped report cases apart by type when catching.
 */
namespace Fatr;



public class StaleReportException : Exception
{
	public StaleReportException(string message) : base(message)
	{
	}
}

public class NoReportException : Exception
{
	public NoReportException(string message) : base(message)
	{
	}
}

public class DelayExtractionException : Exception
{
	public DelayExtractionException(string message) : base(message)
	{
	}
}

public class SkipReportException : Exception
{
	public SkipReportException(string message) : base(message)
	{
	}
}

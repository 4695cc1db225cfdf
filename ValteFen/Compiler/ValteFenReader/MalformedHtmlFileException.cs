/*
 * Exception type that carries only a message, derived from ApplicationException.
 */
namespace ValteFen.Compiler.ValteFenReader;

public class MalformedHtmlFileException : ApplicationException
{
	public MalformedHtmlFileException(string message) : base(message)
	{
	}
}

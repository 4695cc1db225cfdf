/*
 * An ApplicationException subtype that only passes its message to the base.
 */
namespace ValteFen.Reader
{
    public class MalformedHtmlFileException : ApplicationException
    {
        public MalformedHtmlFileException(string message)
            : base(message) { }
    }
}

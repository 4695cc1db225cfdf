/*
 * Exception subtype of DisableUserException that passes only its message to the base constructor.
 */
using System.Diagnostics.CodeAnalysis;
using HtmlAgilityPack;

namespace Precision.Common.HttpClients;

[ExcludeFromCodeCoverage]
public class PasswordExpiredException : DisableUserException
{
    public PasswordExpiredException(string message) : base(message)
    {
    }
}

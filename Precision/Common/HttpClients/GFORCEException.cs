/*
 * Exception with only a parameterless constructor, so it carries the default message and no inner
 * exception.
 */
using System.Diagnostics.CodeAnalysis;

namespace Precision.Common.HttpClients;

[ExcludeFromCodeCoverage]
public class GFORCEException : Exception
{
    public GFORCEException()
    {
    }
}

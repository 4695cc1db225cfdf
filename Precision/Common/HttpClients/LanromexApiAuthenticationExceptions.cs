/*
 * Defines authentication errors in two branches under LanromexAPIException: critical failures,
 * including a disabled-user case, and ordinary failures, including redirect and password-changed
 * cases. A handler can catch a whole branch through its base type.
 */
using System;

namespace Precision.Common.HttpClients
{
    public class AuthenticationCriticalFailureException : LanromexAPIException
    {
        public AuthenticationCriticalFailureException(string message, Exception ex = null) : base(message, ex) { }
    }

    public class AuthenticationFailedException : LanromexAPIException
    {
        public AuthenticationFailedException(string message, Exception ex = null) : base(message, ex) { }
    }

    /// <summary>
    /// Always passes a null inner exception, so only the message is kept. Catching
    /// AuthenticationCriticalFailureException also catches it.
    /// </summary>
    public class DisableUserException : AuthenticationCriticalFailureException
    {
        public DisableUserException(string message) : base(message, null) { }
    }

    public class AuthenticationRedirectException : AuthenticationFailedException
    {
        public AuthenticationRedirectException(string message, Exception ex = null) : base(message, ex) { }
    }

    /// <summary>
    /// Like DisableUserException, it keeps no inner exception. It falls under the ordinary
    /// AuthenticationFailedException branch.
    /// </summary>
    public class PasswordChangedException : AuthenticationFailedException
    {
        public PasswordChangedException(string message) : base(message, null) { }
    }
}

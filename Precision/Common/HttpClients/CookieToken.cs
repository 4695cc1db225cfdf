namespace Precision.Common.HttpClients
{
    /// <summary>
    /// Manuall copied from http://referencesource.microsoft.com/#System/net/System/Net/CookieParser.cs
    /// as there's no simple way to create a System.Net.CookieContainer via typical non-reflection algorithms
    /// </summary>
    internal enum CookieToken
    {
        /// <summary>
        /// Declaration order sets the numeric values, so inserting a member changes every value
        /// that follows it.
        /// </summary>
        Nothing = 0,    // end of stream
        NameValuePair,
        Attribute,
        EndToken,       // ';'
        EndCookie,      // ','
        End,
        Equals,
        // all recognized cookie attributes
        Comment,
        CommentUrl,
        CookieName,
        Discard,
        Domain,
        Expires,
        MaxAge,
        Path,
        Port,
        Secure,
        HttpOnly,
        Unknown,
        Version,
    }
}

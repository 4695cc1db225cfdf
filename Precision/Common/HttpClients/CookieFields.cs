namespace Precision.Common.HttpClients
{
    /// <summary>
    /// Manuall copied from http://referencesource.microsoft.com/#System/net/System/Net/CookieParser.cs
    /// as there's no simple way to create a System.Net.CookieContainer via typical non-reflection algorithms
    /// </summary>
    internal static class CookieFields
    {
        /// <summary>
        /// These attribute names are matched as written in Set-Cookie headers, so they must keep
        /// their exact spelling, such as "Max-Age".
        /// </summary>
        internal const string CommentAttributeName = "Comment";
        internal const string CommentUrlAttributeName = "CommentURL";
        internal const string DiscardAttributeName = "Discard";
        internal const string DomainAttributeName = "Domain";
        internal const string ExpiresAttributeName = "Expires";
        internal const string MaxAgeAttributeName = "Max-Age";
        internal const string PathAttributeName = "Path";
        internal const string PortAttributeName = "Port";
        internal const string SecureAttributeName = "Secure";
        internal const string VersionAttributeName = "Version";
        internal const string HttpOnlyAttributeName = "HttpOnly";
    }
}

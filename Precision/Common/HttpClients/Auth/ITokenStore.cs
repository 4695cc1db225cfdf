using System;

namespace Precision.Common.HttpClients.Auth
{
    /// <summary>
    /// Abstraction for managing per-user token storage with real-time expiration support.
    /// Implementations handle storage, thread safety, and expiration.
    /// </summary>
    public interface ITokenStore
    {
        /// <summary>
        /// The expiration is relative, and after it passes GetToken for that key should no longer
        /// return the token.
        /// </summary>
        void StoreToken(string key, string token, TimeSpan expiration);
        string GetToken(string key);
        void RemoveToken(string key);
    }
}

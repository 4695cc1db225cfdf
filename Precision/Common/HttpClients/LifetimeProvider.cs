using System.Collections.Concurrent;

namespace Precision.Common.HttpClients
{
    /// <summary>
    /// One cancellation token per lifetime name and key (e.g. a dealer's login on a host). Caches
    /// tie their entries to the token, so killing the lifetime expires all of them.
    /// </summary>
    internal class LifetimeProvider
    {
        private readonly ConcurrentDictionary<(LifetimeName, string), CancellationTokenSource> lifetimes = new();

        public CancellationToken GetOrCreate(LifetimeName name, string key)
        {
            return lifetimes.GetOrAdd((name, key), _ => new CancellationTokenSource()).Token;
        }

        /// <summary>
        /// A lifetime that has not started yet is started.
        /// </summary>
        public CancellationToken Get(LifetimeName name, string key) => GetOrCreate(name, key);

        public void Kill(LifetimeName name, string key)
        {
            if (lifetimes.TryRemove((name, key), out var lifetime))
            {
                lifetime.Cancel();
                lifetime.Dispose();
            }
        }
    }
}

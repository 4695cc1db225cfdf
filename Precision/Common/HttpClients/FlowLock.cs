/*
 * Gates concurrent callers behind one first caller. The first call to RunOrWait creates and
 * returns an OpenLock that can run. Later callers get a ClosedLock: at once if the OpenLock is
 * disposed and the queue is empty, otherwise after their id leaves waitQueue. A timer removes the
 * head id only while the OpenLock is not busy.
 */
using System.Threading;

namespace Precision.Common.HttpClients
{
    /// <summary>
    /// A simple sync lock for flow control.
    /// </summary>
    internal class FlowLock
    {
        /// <summary>
        /// Ticks every 300 ms, starting 300 ms after construction, and releases at most one waiter
        /// per tick.
        /// </summary>
        private readonly Timer drainQueue;
        private OpenLock firstIn;

        /// <summary>
        /// False until RunOrWait first runs, then true until that OpenLock is disposed.
        /// </summary>
        public bool IsBusy => firstIn?.IsBusy ?? false;

        /// <summary>
        /// Holds waiter ids in arrival order, and DrainQueue releases index 0 first.
        /// </summary>
        private List<string> waitQueue = new List<string>();

        public FlowLock()
        {
            drainQueue = new Timer(
                callback: DrainQueue,
                state: null,
                dueTime: TimeSpan.FromMilliseconds(300),
                period: TimeSpan.FromMilliseconds(300));
        }

        public async Task<ILockState> RunOrWait(CancellationToken cancellationToken = default)
        {
            var isFirst = false;
            // Only one caller can see firstIn as null here, so only one OpenLock is created.
            lock (this)
            {
                if (firstIn == null)
                {
                    isFirst = true;
                    firstIn = new OpenLock();

                }
            }

            if (!isFirst)
            {
                return await SpinWait(cancellationToken);
            }

            return firstIn;
        }

        private async Task<ClosedLock> SpinWait(CancellationToken cancellationToken)
        {
            if (IsBusy || waitQueue.Count > 0)
            {
                var thisLock = EnqueueLock();

                // For example, three waiters queued before the OpenLock is disposed leave on three
                // successive ticks, roughly 300 ms apart.
                while (waitQueue.Contains(thisLock.Id))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await Task.Delay(5, cancellationToken);
                }

                return thisLock;

            }

            return new ClosedLock();
        }

        private ClosedLock EnqueueLock()
        {
            var thisLock = new ClosedLock();
            lock (waitQueue)
            {
                waitQueue.Add(thisLock.Id);
            }

            return thisLock;
        }

        private void DrainQueue(object o)
        {
            if (IsBusy)
            {
                return;
            }

            // Read without the lock as a cheap early exit, then checked again under it.
            if (waitQueue.Count == 0)
            {
                return;
            }

            lock (waitQueue)
            {
                if (waitQueue.Count == 0)
                {
                    return;
                }

                waitQueue.RemoveAt(0);
            }
        }
    }

    public class OpenLock : ILockState, IDisposable
    {
        /// <summary>
        /// If <c>True</c>, then a given operation can run as the <see cref="OpenLock"/> was 
        /// creates because no other concurrent process was running.
        /// </summary>
        public bool CanRun => true;
        
        /// <summary>
        /// Indicates whether another task is using this lock.
        /// </summary>
        public bool IsBusy { get; private set; } = true;

        /// <inheritdoc />
        public void Dispose() => IsBusy = false;
    }

    public class ClosedLock : ILockState, IDisposable
    {
        public ClosedLock()
        {
            // Drops the Guid string's first five characters, and the Id only identifies this
            // waiter in waitQueue.
            Id = Guid.NewGuid().ToString().Substring(5);
        }

        public string Id { get; private set; }

        ///<inheritdoc/>
        public bool CanRun => false;

        ///<inheritdoc/>
        public void Dispose() { }
    }
}

/*
 * Disposable lock handle; CanRun tells the holder whether to run.
 */
using System;

namespace Precision.Common.HttpClients
{
    public interface ILockState : IDisposable
    {
        bool CanRun { get; }
    }
}

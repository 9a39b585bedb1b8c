/*
 * Declares a disposable pool contract whose size, name and private-thread switch are all settable.
 */
using System;

using System.Threading;

namespace Velledex.CCS.Common.Threading.Interfaces
{
    public interface IPrivateThreadPool : IDisposable

    {
        uint MaxPrivatePoolSize { get; set; }
        bool UsePrivateThreads { get; set; }
        string ThreadPoolName { get; set; }
        /// <summary>
        /// The state argument defaults to null, so callers may pass only the callback.
        /// </summary>
        bool QueueUserWorkItem(WaitCallback proc, object state = null);
    }

}

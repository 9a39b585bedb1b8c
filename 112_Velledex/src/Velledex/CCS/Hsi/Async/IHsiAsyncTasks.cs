/*
 * Declares the task-based contracts for the HSI layer: queues that accept and cancel requests, a
 * request processor that sends and identifies, and a host channel that sends host specifiers and
 * raises connection events. Each asynchronous operation reports its outcome as a Task<bool>.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using System.Threading.Tasks;

namespace Velledex.CCS.Hsi.Async
{
    public interface ITaskBasedHsiIncomingRequestQueue
    {
        Task<bool> InitializeAsync(IHsiConfiguration hsiConfig);
        Task<bool> ShutdownAsync();
        Task<bool> AddRequestAsync(HsiRequestBase hsiRequest);
        Task<bool> AddRequestAsync(IdentifyRequest hsiRequest);
        Task<bool> CancelRequestAsync(CancelRequest hsiRequest);
        bool Initialized { get; }

    }

    public interface ITaskBasedHsiRequestQueue
    {
        Task<bool> QueueRequestAsync(HsiRequestBase request);
        Task<bool> ShutdownAsync();
        Task<bool> CancelRequestAsync(CancelRequest request);
    }

    /// <summary>
    /// Lets a caller stop work with one parameterless call that returns no result or status.
    /// </summary>
    public interface ICancellable
    {
        void Cancel();
    }

    public interface ITaskBasedHostComm
    {
        /// <summary>
        /// Handlers receive a string and a bool, and the implementing class decides what each one
        /// carries.
        /// </summary>
        event Action<string, bool> HostConnectionEvent;
        Task<bool> SendAsync(HostSpecifierBase request);
        Task<bool> InitializeAsync(IHsiConfiguration configuration);
        Task<bool> ShutdownAsync();
        bool Initialized { get; }

    }

    public interface ITaskBasedHsiRequestProcessor
    {
        Task<bool> SendAsync(HsiRequestBase request);
        Task<bool> IdentifyAsync(IdentifyRequest request);
        Task<bool> InitializeAsync(IHsiConfiguration configuration);
        Task<bool> ShutdownAsync();
    }
}

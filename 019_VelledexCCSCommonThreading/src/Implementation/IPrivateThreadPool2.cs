/*
 * Declares a disposable pool contract that takes WorkItemContext items in through
 * QueueUserWorkItem and hands them back out through Dequeue.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Threading.Interfaces;
using System;

namespace Velledex.CCS.Common.Threading.Implementation
{
    public interface IPrivateThreadPool2 : IDisposable
    {
        bool QueueUserWorkItem(WorkItemContext item);
        /// <summary>
        /// Takes the start and end times separately, so callers supply both timestamps rather than
        /// a duration.
        /// </summary>
        void RecordEvent(SystemId sId, CallContext context, DateTime startTime, DateTime endTime, string operation);
        WorkItemContext Dequeue();
        string ThreadPoolName { get; }
        uint MaxThreadPoolSize { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;

namespace Velledex.CCS.Common.Threading.Implementation
{
    /// <summary>
    /// A pool of at most MaxPrivatePoolSize PrivateWorkerThreads, started as work comes. Work queued
    /// while every worker is busy waits in a queue (oldest first) and is run by the next worker that
    /// finishes its item, so QueueUserWorkItem accepts all work until the pool is disposed. With
    /// UsePrivateThreads off the work goes to the .NET ThreadPool instead. A size of 0 stands for
    /// the default size, as in PrivateThreadPoolWithQueue.
    /// </summary>
    public class PrivateThreadPool : IPrivateThreadPool
    {
        private readonly ILogger _logger;
        private readonly object _sync = new object();
        private readonly List<PrivateWorkerThread> _workers = new List<PrivateWorkerThread>();
        private readonly Stack<PrivateWorkerThread> _idleWorkers = new Stack<PrivateWorkerThread>();
        private readonly Queue<PrivateWorkerThread.WorkItem> _waitingWork = new Queue<PrivateWorkerThread.WorkItem>();
        private bool _disposed;

        public PrivateThreadPool(ILogger logger)
        {
            _logger = logger;
            MaxPrivatePoolSize = PrivateThreadPoolWithQueue.DefaultThreadPoolSize;
            UsePrivateThreads = true;
            ThreadPoolName = string.Empty;
        }

        public uint MaxPrivatePoolSize { get; set; }

        public bool UsePrivateThreads { get; set; }

        public string ThreadPoolName { get; set; }

        /// <summary>
        /// Runs proc(state) on an idle worker, on a new one while the pool is below its size, or
        /// later on the first worker that frees up. Returns false only once the pool is disposed.
        /// </summary>
        public bool QueueUserWorkItem(WaitCallback proc, object state = null)
        {
            if (!UsePrivateThreads)
            {
                return ThreadPool.QueueUserWorkItem(proc, state);
            }

            var workItem = new PrivateWorkerThread.WorkItem(proc, state);
            PrivateWorkerThread worker;
            lock (_sync)
            {
                if (_disposed)
                {
                    return false;
                }
                if (_idleWorkers.Count > 0)
                {
                    worker = _idleWorkers.Pop();
                }
                else if (_workers.Count < (MaxPrivatePoolSize > 0 ? MaxPrivatePoolSize : PrivateThreadPoolWithQueue.DefaultThreadPoolSize))
                {
                    worker = new PrivateWorkerThread(_logger);
                    _workers.Add(worker);
                    worker.Startup($"{ThreadPoolName}.Worker{_workers.Count}");
                    _logger.Log(new PrivateThreadPoolLogEntry($"Created a new ThreadPool thread, current thread pool size [{_workers.Count}]", TraceEventType.Information));
                }
                else
                {
                    _waitingWork.Enqueue(workItem);
                    return true;
                }
            }

            // Assigned outside the pool lock: the worker may still be finishing the run that made it
            // idle (it holds its own assign lock until then), and that run takes the pool lock.
            return worker.AssignNewWorkItem(new PrivateWorkerThread.WorkItem(RunOnWorker, new WorkerRun(worker, workItem)));
        }

        /// <summary>
        /// Shuts the workers down; work still waiting is dropped.
        /// </summary>
        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                _waitingWork.Clear();
                _idleWorkers.Clear();
                foreach (var worker in _workers)
                {
                    worker.Shutdown();
                }
                _workers.Clear();
            }
        }

        /// <summary>
        /// A worker's run: its item, then the waiting work while there is any; then the worker is idle.
        /// </summary>
        private void RunOnWorker(object state)
        {
            var run = (WorkerRun)state;
            var workItem = run.WorkItem;
            while (workItem != null)
            {
                workItem.DoWork();
                lock (_sync)
                {
                    if (_disposed)
                    {
                        return;
                    }
                    if (_waitingWork.Count > 0)
                    {
                        workItem = _waitingWork.Dequeue();
                    }
                    else
                    {
                        workItem = null;
                        _idleWorkers.Push(run.Worker);
                    }
                }
            }
        }

        private sealed class WorkerRun
        {
            public WorkerRun(PrivateWorkerThread worker, PrivateWorkerThread.WorkItem workItem)
            {
                Worker = worker;
                WorkItem = workItem;
            }

            public PrivateWorkerThread Worker { get; }

            public PrivateWorkerThread.WorkItem WorkItem { get; }
        }
    }
}

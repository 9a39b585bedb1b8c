using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Common.Contexts;


namespace Velledex.CCS.Common.Threading.Implementation
{
    public abstract class PrivateThreadPoolWithQueue : IPrivateThreadPool2, IDisposable
    {
        #region Properties

        public static uint DefaultThreadPoolSize = 10;

        public uint MaxThreadPoolSize
        {
            get { return _maxThreadPoolSize; }
        }
        private readonly uint _maxThreadPoolSize;

        public string ThreadPoolName
        {
            get { return _threadPoolName; }
            set { _threadPoolName = value; }
        }
        private string _threadPoolName;
        #endregion
        #region Data Members

        private readonly Queue<WorkItemContext> _queue = new Queue<WorkItemContext>();
        private readonly List<CustomThread> _threadPool = new List<CustomThread>();
        private readonly AutoResetEvent _queueAutoResetEvent = new AutoResetEvent(false);
        private readonly ILogger _logger;
        private bool _disposed;
        private readonly bool _bUsePrivateThreadPool;
        #endregion

        #region Constructor

        protected PrivateThreadPoolWithQueue(uint threadPoolSize, string threadPoolName, ILogger logger, bool bUsePrivateThreadPool = true)
        {
            _logger = logger;
            _bUsePrivateThreadPool = bUsePrivateThreadPool;
            // When the system pool is used, no monitor thread is started and _maxThreadPoolSize
            // stays 0, so the private queue and worker list are never used.
            if (!bUsePrivateThreadPool) return;
            
            // If the thread pool size specified is 0 then use the default thread pool size.
            if (threadPoolSize <= 0) threadPoolSize = DefaultThreadPoolSize;

            _maxThreadPoolSize = threadPoolSize;
            ThreadPoolName = threadPoolName;

            CreateMasterWorkerThread();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The master thread will be a background thread so that it will not prevent an application from existing in
        /// case it's executing site panics
        /// </summary>
        private void CreateMasterWorkerThread()
        {
            Thread thread = new Thread(DoWork) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Periodically record the queue size and the thread pool size until this object is disposed
        /// </summary>
        private void DoWork()
        {
            while (!_disposed)
            {
                // The event is only set by Dispose, so each pass normally ends on the 900000 ms
                // (15 minute) timeout; the loop then re-checks _disposed so the monitor exits
                // promptly after Dispose rather than recording once more.
                _queueAutoResetEvent.WaitOne(900000); // sleep for at most ~15 mins before waking up again just to be safe

                if (_disposed) break;

                RecordCurrentQueueInfo();
            }
        }

        /// <summary>
        /// Dispose this object by making sure the master worker thread and all thread in the pool are dead.
        /// </summary>
        public void Dispose()
        {
            // The flag is set before the event is signalled so that the woken monitor thread sees
            // it and stops instead of logging again.
            _disposed = true;
            DisposeThreadPool();
            _queueAutoResetEvent.Set(); // release the waiting master thread...this will cause the DoWork method in the thread to end
        }

        /// <summary>
        /// Queue the Work item to the thread pool
        /// </summary>
        /// <param name="item">Work item context</param>
        public bool QueueUserWorkItem(WorkItemContext item)
        {
            if (_bUsePrivateThreadPool)
            {
                lock (_queue)
                {
                    _queue.Enqueue(item);
                }

                // The item is enqueued before the worker check so that it is counted in the queue
                // length that decides whether a new worker is needed.
                CreateThreadOrReuseExistingThreadIfRequired();

                RecordCurrentQueueInfo();

                return true;
            }
            else
            {
                // On the system pool the item skips the private queue, so RecordQueueInfo is never
                // called for it; OnWorkItem records the event before running the callback.
                return ThreadPool.QueueUserWorkItem(OnWorkItem, item);
            }
        }

        /// <summary>
        /// This method will be invoked by the specific thread registered by the user for the given work item
        /// </summary>
        /// <param name="state">Pass in required data for the user callback method registered.</param>
        private void OnWorkItem(object state)
        {
            WorkItemContext workItemContext = (WorkItemContext)state;
            // The start time is taken when the item begins, so the gap from DateOfCreation is its
            // time spent waiting in the queue.
            RecordEvent(workItemContext.Id, workItemContext.Context, workItemContext.DateOfCreation, DateTime.UtcNow, workItemContext.Operation);
            workItemContext.Callback(workItemContext.State);
        }

        /// <summary>
        /// Record the current queue size and thread pool size
        /// </summary>
        private void RecordCurrentQueueInfo()
        {
            int queueCount, threadPoolCount;
            lock (_queue)
            {
                queueCount = _queue.Count;
            }
            lock (_threadPool)
            {
                threadPoolCount = _threadPool.Count;
            }

            RecordQueueInfo(queueCount, threadPoolCount);
        }

        /// <summary>
        /// Create a new thread if there are more work items than available threads and the number of threads within
        /// the pool is less than the thread pool size specified...otherwise an existing thread will be reused.
        /// </summary>
        private void CreateThreadOrReuseExistingThreadIfRequired()
        {
            List<CustomThread> threads;
            lock (_threadPool)
            {
                // Availability is counted on a snapshot so that IsAvailable is not called while
                // the pool lock is held; the count may already be stale when it is compared below.
                threads = _threadPool.ToList();
            }

            int availableThreadCount = 0;
            foreach (CustomThread thread in threads)
            {
                if (thread.IsAvailable()) availableThreadCount++;
            }

            int queueCount = 0;
            lock (_queue)
            {
                queueCount = _queue.Count;
            }

            // There may be more work items than available threads. Hence, check if a new thread is needed...but, do not
            // add more threads than the thread pool size count. Otherwise, we will end up with many threads!!!
            if (queueCount > availableThreadCount)
            {
                lock (_threadPool)
                {
                    // The size check and the add happen under the same lock, so concurrent callers
                    // cannot push the pool past MaxThreadPoolSize.
                    if (_threadPool.Count < MaxThreadPoolSize)
                        CreateThread();
                }
            }
        }

        /// <summary>
        /// Create the thread and append it to the thread pool
        /// </summary>
        private void CreateThread()
        {
            int count = 0;
            // Re-entering the lock already held by the caller is allowed because C# locks are
            // reentrant for the same thread.
            lock (_threadPool)
            {
                this._threadPool.Add(new CustomThread(this));
                count = _threadPool.Count;
            }

            PrivateThreadPoolLogEntry logEntry = new PrivateThreadPoolLogEntry($"Created a new ThreadPool thread, current thread pool size [{count}]", TraceEventType.Information);
            _logger.Log(logEntry);
        }

        /// <summary>
        /// Dispose all the threads in the thread pool
        /// </summary>
        private void DisposeThreadPool()
        {     
            lock (_threadPool)
            {
                // Workers are stopped but kept in the list, so the pool count reported afterwards
                // does not drop.
                foreach (CustomThread thread in this._threadPool)
                {
                    thread.KillThread();
                }
            }
        }


        /// <summary>
        /// Dequeue a work item from the workitem queue
        /// </summary>
        /// <returns></returns>
        public WorkItemContext Dequeue()
        {
            // Returns null when the queue is empty, so callers must treat null as no work rather
            // than as an item.
            lock (_queue)
            {
                if (_queue.Count > 0)
                {
                    return _queue.Dequeue();
                }
            }
            return null;
        }
        #endregion

        #region Abstract Class implementation (interface implementation)

        protected abstract void RecordQueueInfo(int queueSize, int workerSize);
        public abstract void RecordEvent(SystemId sId, CallContext context, DateTime startTime, DateTime endTime, string operation);

        #endregion
    }
}

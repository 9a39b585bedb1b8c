using System;
using System.Threading;
using Velledex.CCS.Common.Threading.Interfaces;

namespace Velledex.CCS.Common.Threading.Implementation
{
    /// <summary>
    /// One worker of a PrivateThreadPoolWithQueue: a background thread that takes work items from the pool's queue
    /// (oldest first), records the item's queue time through the pool's RecordEvent and runs its callback
    /// (an exception from the callback is swallowed, as PrivateWorkerThread does).
    /// It is available while it has no item to run; KillThread ends it after the item it is running.
    /// </summary>
    public class CustomThread
    {
        private const int IdlePollMilliseconds = 50;

        private readonly IPrivateThreadPool2 _pool;
        private readonly Thread _thread;
        private readonly ManualResetEvent _killed = new ManualResetEvent(false);
        private volatile bool _isBusy;

        public CustomThread(IPrivateThreadPool2 pool)
        {
            _pool = pool;
            _thread = new Thread(Run) { IsBackground = true, Name = pool.ThreadPoolName };
            _thread.Start();
        }

        public bool IsAvailable()
        {
            return !_isBusy;
        }

        public void KillThread()
        {
            _killed.Set();
        }

        private void Run()
        {
            while (!_killed.WaitOne(0))
            {
                _isBusy = true;
                WorkItemContext item = _pool.Dequeue();
                if (item == null)
                {
                    _isBusy = false;
                    _killed.WaitOne(IdlePollMilliseconds);
                    continue;
                }

                // The event spans the item's creation to the start of its run, i.e. its time in the queue.
                _pool.RecordEvent(item.Id, item.Context, item.DateOfCreation, DateTime.UtcNow, item.Operation);
                try
                {
                    item.Callback(item.State);
                }
                catch
                {
                    // As PrivateWorkerThread.WorkItem does: a failing callback must not end the worker.
                }
            }
        }
    }
}

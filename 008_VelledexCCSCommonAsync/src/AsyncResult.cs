#region

using System;
using System.Diagnostics;
using System.Threading;

#endregion

namespace Velledex.CCS.Common.Async
{
    /// <summary>
    ///     Implements the IAsyncResult interface
    /// </summary>
    /// <typeparam name="TResult"></typeparam>
    public class AsyncResult<TResult> : IAsyncResult
    {
        /// <summary>
        /// Manual reset, so once Set it stays signaled and every waiter, early or late, is
        /// released.
        /// </summary>
        private readonly ManualResetEvent m_asyncWaitHandle = new ManualResetEvent(false);

        /// <summary>
        /// May be null; when set it runs on the thread that calls SetAsCompleted, after the wait
        /// handle is signaled.
        /// </summary>
        private readonly AsyncCallback m_callback;
        private readonly object m_lock = new object();

        // results provided by the consumer
        private TResult m_result;
        /// <summary>
        /// m_status moves only from StatusPending to one of the completed values, once, under
        /// m_lock.
        /// </summary>
        private const int StatusPending = 0;
        private const int StatusSyncCompleted = 1;
        private const int StatusAsyncCompleted = 2;
        private int m_status = StatusPending;

        private Exception m_exception;

        public AsyncResult(AsyncCallback callback, object state)
        {
            m_callback = callback;
            AsyncState = state;
        }

        /// <summary>
        ///     Completes the IAsyncResult
        /// </summary>
        /// <param name="result"></param>
        /// <param name="exception"></param>
        /// <param name="completedSynchronously"></param>
        #region SetAsCompleted

        public void SetAsCompleted(TResult result,
            Exception exception,
            bool completedSynchronously)
        {
            // Passing null for exception means no error occurred. 
            // This is the common case


            // Save the asynchronous operation’s result
            m_result = result;
            m_exception = exception;


            // The result and exception are stored before the status changes, so a reader that sees
            // IsCompleted true (taken under the same lock) also sees them.
            lock (m_lock)
            {
                // Guard against completing multiple times.
                if (m_status != StatusPending)
                    throw new InvalidOperationException
                        ("Completed can only be set once.");

                // Record whether operation has completed synchronously
                m_status = completedSynchronously ?
                    StatusSyncCompleted : StatusAsyncCompleted;
            }

            // Set the AsyncWaitHandle to signaled.
            m_asyncWaitHandle.Set();


            // If a callback method was set, call it
            m_callback?.Invoke(this);
        }

        #endregion


        /// <summary>
        /// Blocks until SetAsCompleted runs, in waits of at most 60000 ms (one minute), writing a
        /// trace line after each one that times out; it never gives up.
        /// </summary>
        public TResult EndInvoke()
        {
            bool success;
            if (!IsCompleted)
            {
                success = false;
                while (!success)
                {
                    success = AsyncWaitHandle.WaitOne(60000);
                    if (success == false)
                    {
                        Trace.WriteLine("Timeout waiting for AsyncWaitHandle");
                    }
                }
            }

            // A stored exception is rethrown as is, so callers see the operation's error rather
            // than a result.
            if (m_exception != null)
                throw m_exception;
            return m_result;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle => m_asyncWaitHandle;

        public bool CompletedSynchronously
        {
            get
            {
                lock (m_lock)
                {
                    return m_status == StatusSyncCompleted;
                }
            }
        }

        public bool IsCompleted
        {
            get
            {
                lock (m_lock)
                {
                    return m_status != StatusPending;
                }
            }
        }
    }
}

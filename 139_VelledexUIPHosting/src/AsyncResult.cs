using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Velledex.UIPHosting
{
    /// <summary>
    /// Tracks one operation's result, exception, optional callback and a wait handle that is only
    /// created when someone asks for it.
    /// </summary>
    public class AsyncResult<TResult> : IAsyncResult
    {
        private readonly AsyncCallback _asyncCallback;
        // Field set when operation completes
        private TResult _result;
        private const Int32 StatePending = 0;
        private const Int32 StateCompletedSynchronously = 1;
        private const Int32 StateCompletedAsynchronously = 2;
        // Field that indicates whether the operation is running asynchronously or has completed
        private Int32 _completedState = StatePending;
        // Field that indicates the cause of failure if the operation fails
        private Exception exceptionData;

        private ManualResetEvent _asyncWaitHandle;

        private Object m_AsyncState;

        public AsyncResult(AsyncCallback callback, Object state)
        {
            this._asyncCallback = callback;
            AsyncState = state;
        }

        // Called when the operation completes, either synchronously or asynchronously
        public void SetAsCompleted(TResult result, Exception exception, Boolean completedSynchronously)
        {
            // Set the AR results
            _result = result;
            exceptionData = exception;

            Int32 completedState = (completedSynchronously) ? StateCompletedSynchronously : StateCompletedAsynchronously;

            // The "complete" status may only be set once
            if (Interlocked.Exchange(ref _completedState, completedState) != StatePending)
            {
                throw new InvalidOperationException("Completed can only be set once.");
            }

            // Set the event if it was created
            if (_asyncWaitHandle != null)
            {
                _asyncWaitHandle.Set();
            }

            // Invoke AR
            if (_asyncCallback != null)
            {
                // The callback runs on whichever thread calls SetAsCompleted, inline, so it must
                // not block that thread.
                _asyncCallback(this);
            }
        }

        // This method waits until the operation is completed and then returns the result.
        // If the operation failed, this method throws the appropriate exception
        // NOTE: Neither "EndInvoke" methods nor the IAsyncResult interface are thread safe. They consider the
        // caller to be a single thread
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public TResult EndInvoke()
        {
            if (!IsCompleted)
            {
                // Wait
                AsyncWaitHandle.WaitOne();

                // Closing the handle after the wait means a later read of AsyncWaitHandle lazily
                // creates a fresh event; it starts signalled because IsCompleted is then true.
                AsyncWaitHandle.Close();
                _asyncWaitHandle = null;   // Allow early GC
            }

            // Check to see if it failed
            if (exceptionData != null)
            {
                // Rethrowing the stored exception here replaces its original stack trace with this
                // one.
                throw exceptionData;
            }
            return _result;
        }

        public Object AsyncState
        {
            get
            {
                return m_AsyncState;
            }
            private set
            {
                m_AsyncState = value;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (_asyncWaitHandle == null)
                {
                    Boolean done = IsCompleted;
                    ManualResetEvent manualResetEvent = new ManualResetEvent(done);

                    // Only the first thread to publish its event wins; the loser closes its own,
                    // so exactly one event is ever exposed.
                    if (Interlocked.CompareExchange(ref _asyncWaitHandle, manualResetEvent, null) != null)
                    {
                        // Another thread already created the event; release ours
                        manualResetEvent.Close();
                    }
                    else if (!done && IsCompleted)
                    {
                        // The operation completed after the event was created
                        _asyncWaitHandle.Set();
                    }
                }
                return _asyncWaitHandle;
            }
        }

        public Boolean CompletedSynchronously
        {
            get
            {
                // Return true if op completed synchronously; false if operation is completing asynchronously
                return (_completedState == StateCompletedSynchronously);
            }
        }

        public Boolean IsCompleted
        {
            get
            {
                // Return true if the operation has completed; otherwise false
                return (_completedState != StatePending);
            }
        }
    }
}

namespace uModbus.TCPDriver
{
    #region using
    #endregion

    /// <summary>
    /// Async operation without a result: the IAsyncResult handed to callers of Transfer. It is
    /// completed once by the worker thread, which sets the wait handle and runs the callback.
    /// AsyncOperation&lt;T&gt; adds the result value.
    /// </summary>
    public class AsyncOperation : IAsyncResult
    {
        /// <summary>
        /// Guards _IsCompleted, _Exception and the derived class's result.
        /// </summary>
        protected readonly object _SyncRoot = new object();
        protected bool _IsCompleted;
        protected Exception _Exception;

        private readonly Guid _AsyncResultId;
        private readonly AsyncCallback _Callback;
        private readonly object _State;
        private ManualResetEvent _WaitHandle;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cb">Called with this operation once it completes; may be null</param>
        /// <param name="state">Caller's state, returned by AsyncState</param>
        public AsyncOperation(AsyncCallback cb, Object state)
            : this(Guid.NewGuid(), cb, state)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="asyncResultId"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        public AsyncOperation(Guid asyncResultId, AsyncCallback callback, object state)
        {
            _AsyncResultId = asyncResultId;
            _Callback = callback;
            _State = state;
        }

        /// <summary>
        /// Caller's state object
        /// </summary>
        public object AsyncState
        {
            get { return _State; }
        }

        /// <summary>
        /// Set once the operation is completed; created on first use.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (_SyncRoot)
                {
                    if (_WaitHandle == null)
                    {
                        _WaitHandle = new ManualResetEvent(_IsCompleted);
                    }
                    return _WaitHandle;
                }
            }
        }

        /// <summary>
        /// Completion always happens on the worker thread.
        /// </summary>
        public bool CompletedSynchronously
        {
            get { return false; }
        }

        /// <summary>
        /// True once Complete was called
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                lock (_SyncRoot)
                {
                    return _IsCompleted;
                }
            }
        }

        /// <summary>
        /// Mark asynchronous operation as completed without a result.
        /// </summary>
        public void Complete()
        {
            lock (_SyncRoot)
            {
                _IsCompleted = true;
            }
            SignalCompletion();
        }

        /// <summary>
        /// Releases the waiters and runs the callback. Called outside the lock.
        /// </summary>
        protected void SignalCompletion()
        {
            lock (_SyncRoot)
            {
                _WaitHandle?.Set();
            }
            _Callback?.Invoke(this);
        }
    }
}

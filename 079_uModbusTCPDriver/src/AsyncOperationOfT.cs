namespace uModbus.TCPDriver
{
    #region using
    #endregion

    /// <summary>
    /// Async operation
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AsyncOperation<T> 
        : AsyncOperation
    {
        private T _Result;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        public AsyncOperation(AsyncCallback cb, Object state)
            : base(cb, state)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="asyncResultId"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        public AsyncOperation(Guid asyncResultId, AsyncCallback callback, object state)
            : base(asyncResultId, callback, state)
        {
        }

        /// <summary>
        /// Result property
        /// </summary>
        public T Result
        {
            // Reading before Complete throws rather than blocking; a stored exception is rethrown
            // here instead of a result being returned.
            get
            {
                lock (_SyncRoot)
                {
                    // _IsCompleted, _Exception and _SyncRoot belong to the base class; every read
                    // of them is taken under the same lock the writers use.
                    if (!_IsCompleted)
                    {
                        throw new InvalidOperationException("Result of asynchronous operation requested before completion");
                    }
                    if (_Exception != null)
                    {
                        throw _Exception;
                    }

                    return _Result;
                }
            }
        }


        /// <summary>
        /// Mark asynchronous operation as completed.
        /// </summary>
        /// <param name="result">Success indicator of asynchronous operation</param>
        public void Complete(T result)
        {
            lock (_SyncRoot)
            {
                // The result is stored before the completed flag, both under the lock, so no
                // reader can see completion without the value.
                _Result = result;
                _IsCompleted = true;
            }
            // Signalling happens outside the lock, so callbacks run by it can read Result without
            // contending for _SyncRoot.
            SignalCompletion();
        }

    }
}

namespace uModbus.TCPDriver
{
    /// <summary>
    /// Capable of receiving information about cancellation requests.
    /// </summary>
    public class CancellationToken
    {
        object _CancellationRequestedLock;
        bool _IsCancellationRequested;

        /// <summary>
        /// Gets cancellation requested status
        /// </summary>
        public bool IsCancellationRequested
        {
            get
            {
                // Reads and writes go through a private lock object so the flag is seen
                // consistently across threads.
                lock (_CancellationRequestedLock)
                {
                    return _IsCancellationRequested;
                }
            }
            // Private so the flag can only be raised through Cancel; nothing shown ever clears it
            // again.
            private set
            {
                lock (_CancellationRequestedLock)
                {
                    _IsCancellationRequested = value;
                }
            }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CancellationToken()
        {
            _CancellationRequestedLock = new object();
        }

        /// <summary>
        /// Request cancellation of the associated operation
        /// </summary>
        public void Cancel()
        {
            IsCancellationRequested = true;
        }

        /// <summary>
        /// If cancellation was requested the method will thrown an AsyncOperationCancelledException
        /// </summary>
        /// <exception cref="uModbus.TCPDriver.AsyncOperationCancelledException">If cancellation was requested the method will thrown an AsyncOperationCancelledException</exception>
        public void ThrowIfCancellationRequested()
        {
            // This reads the field directly without taking the lock that the property uses.
            if (_IsCancellationRequested)
            {
                throw new AsyncOperationCancelledException("Operation cancelled");
            }
        }
    }
}

namespace uModbus.TCPDriver
{
    /// <summary>
    /// Thrown by CancellationToken.ThrowIfCancellationRequested once cancellation was requested.
    /// </summary>
    public class AsyncOperationCancelledException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public AsyncOperationCancelledException(string message)
            : base(message)
        {
        }
    }
}

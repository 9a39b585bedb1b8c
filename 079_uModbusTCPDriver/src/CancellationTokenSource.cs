namespace uModbus.TCPDriver
{
    /// <summary>
    /// Capable of cancelling an asynchronous operation
    /// </summary>
    public class CancellationTokenSource
    {
        /// <summary>
        /// One token per source, created in the constructor; every caller of Token gets this same
        /// instance.
        /// </summary>
        CancellationToken _Token;

        /// <summary>
        /// Returns the cancellation token relating to this source
        /// </summary>
        public CancellationToken Token
        {
            get { return _Token; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CancellationTokenSource()
        {
            _Token = new CancellationToken();
        }

        /// <summary>
        /// Set cancellation requested status
        /// </summary>
        public void Cancel()
        {
            // Cancellation only sets a flag on the shared token; operations see it when they next
            // check the token.
            _Token.Cancel();
        }
    }
}

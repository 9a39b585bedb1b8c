namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Interface that performs the signalling on a ConcurrentQueue between the host app and Hsi
    /// </summary>
    public interface IHsiIncomingRequestQueue
    {
        /// <summary>
        /// Initializer function to cause this to connect with the Hsi config
        /// </summary>
        /// <param name="hsiConfig">The config for the Hsi</param>
        void Initialize(IHsiConfiguration hsiConfig);

        /// <summary>
        /// Shutdown to cause this to clean up
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Function to add a request to a shared queue between the host and Hsi
        /// </summary>
        /// <param name="hsiRequest">The request to add to the queue</param>
        void AddRequest(HsiRequestBase hsiRequest);

        /// <summary>
        /// Function to add a request to a shared queue between the host and Hsi
        /// </summary>
        /// <param name="hsiRequest">The request to add to the queue</param>
        void AddRequest(IdentifyRequest hsiRequest);

        /// <summary>
        /// Function to add a request to a shared queue between the host and Hsi
        /// </summary>
        /// <param name="hsiRequest">The request to add to the queue</param>
        void CancelRequest(CancelRequest hsiRequest);

        /// <summary>
        /// Property indicating that the device has initialized and is up and running.
        /// </summary>
        bool Initialized { get; }
    }
}

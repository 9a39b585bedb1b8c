namespace Velledex.CCS.Communication.Hsi.Common
{
    using System;

    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Communication.Interfaces;

    /// <summary>
    /// The FF host communications base provides for ability to derive specific implementations for error checking
    /// and abstracted routine calls.
    /// </summary>
    public abstract class FfHostCommBase : IFfHostComm
    {
        #region Public events

        #region Implementation of IHostComm

        /// <summary>
        /// The event raised to record host connection events (such as connected or removed).
        /// The first parameter is the IP address.
        /// The second parameter is true if the connect request is successful, false if there is a problem connecting.
        /// </summary>
        public event Action<string, bool> HostConnectionEvent;

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Call this method to raise a host connection-related event.
        /// </summary>
        /// <param name="ipAddress">The ip address of the host that was connected.</param>
        /// <param name="status">True if connected successfully, false if not.</param>
        protected void OnHostConnectionEvent(string ipAddress, bool status)
        {
            // Raising with no subscribers is a no-op.
            if (this.HostConnectionEvent != null)
            {
                this.HostConnectionEvent(ipAddress, status);
            }
        }

        #region Implementation of IHostComm

        /// <summary>Sends the message.</summary>
        /// <param name="hostSpecifier">
        /// The message specifier.  This is native device format or chemstation format,
        /// and is returned via event in the callback.</param>
        public void Send(HostSpecifierBase hostSpecifier)
        {
            // Any specifier that is not an FfHostSpecifier throws InvalidCastException here,
            // before the request type is examined.
            var hostSpec = (FfHostSpecifier)hostSpecifier;

            // Dispatch depends only on the runtime type of FfRequest. Any other type, including
            // null, ends in the default branch.
            switch (hostSpec.FfRequest)
            {
                case FfReadParamRequest _:
                    this.HostReadParamRequest(hostSpec);
                    break;

                case FfWriteParamRequest _:
                    this.HostWriteParamRequest(hostSpec);
                    break;

                case FfGetOdRequest _:
                    this.HostGetOdRequest(hostSpec);
                    break;

                default:
                    // The status is built as an error with false passed as its third argument, and
                    // no inner exception is given because no exception was caught here.
                    throw new StatusException(
                        new Status(StatusCodes.CommunicationManagerStatus.RequestFailed, StatusType.Error, false),
                        "Unsupported FF request specifier type.",
                        null);
            }
        }

        /// <summary>Sends a device identity request  message.</summary>
        /// <param name="ffIdentifyHostSpecifier">The serial identification host specifier.</param>
        /// <exception cref="ArgumentNullException"><paramref name="ffIdentifyHostSpecifier"/> is <see langword="null"/>.</exception>
        public void IdentifyRequest(FfIdentifyHostSpecifier ffIdentifyHostSpecifier)
        {
            // The check happens here so that the abstract handler never receives null.
            if (ffIdentifyHostSpecifier == null)
            {
                throw new ArgumentNullException(nameof(ffIdentifyHostSpecifier));
            }

            this.HostIdentifyRequest(ffIdentifyHostSpecifier);
        }

        /// <summary>
        ///     Initializes the host communications with the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public void Initialize(IHsiConfiguration configuration)
        {
            // Passes the configuration straight through without checking it. Nothing in this class
            // sets Initialized, so it remains false unless a caller or a derived class assigns it.
            this.HostInitialize(configuration);
        }

        /// <summary>
        ///     Shuts down host communications.
        /// </summary>
        public void Shutdown()
        {
            // send message to shut down the communication object
            this.HostShutdown();
        }

        /// <summary>
        /// Backing field for Initialized. It defaults to false.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Gets a value indicating whether or not host communications is initialized
        /// </summary>
        public bool Initialized
        {
            get
            {
                return initialized;
            }

            set
            {
                initialized = value;
            }
        }

        /// <summary>
        /// Gets the delay in milliseconds between each retry atempt
        /// </summary>
        /// <value>
        /// The retry delay in ms.
        /// </value>
        private uint retryDelayMs;

        /// <summary>
        /// Gets the delay in milliseconds between each retry atempt
        /// </summary>
        /// <value>
        /// The retry delay in ms.
        /// </value>
        public uint RetryDelayMs
        {
            get
            {
                return this.retryDelayMs;
            }

            // Only derived classes can set the delay. Until one does, it reads 0.
            protected set
            {
                this.retryDelayMs = value;
            }
        }

        #endregion

        #endregion

        #region Protected methods

        /// <summary>
        /// Called after message constructed for read request
        /// </summary>
        /// <param name="hsiRequest">The HSI request.</param>
        protected abstract void HostReadParamRequest(FfHostSpecifier hsiRequest);

        /// <summary>
        /// Called after message constructed to write
        /// </summary>
        /// <param name="hsiRequest">The HSI request.</param>
        protected abstract void HostWriteParamRequest(FfHostSpecifier hsiRequest);

        /// <summary>
        /// Called after message constructed to get OD
        /// </summary>
        /// <param name="hsiRequest">The HSI request.</param>
        protected abstract void HostGetOdRequest(FfHostSpecifier hsiRequest);

        /// <summary>
        ///     Called after message constructed for Identify request.
        /// </summary>
        /// <param name="identifyRequest">The identify request.</param>
        protected abstract void HostIdentifyRequest(FfIdentifyHostSpecifier identifyRequest);

        /// <summary>
        ///     Called during initialization.  This will allow configuration parameters to be passed in.
        /// </summary>
        /// <param name="configuration">
        ///     Configuration details such as: port, ipAddress, etc.  The key-value is defined by the communication interface.
        /// </param>
        protected abstract void HostInitialize(IHsiConfiguration configuration);

        /// <summary>
        ///     Called on shutdown.  This is where final cleanup occurs.
        /// </summary>
        protected abstract void HostShutdown();

        #endregion
    }
}

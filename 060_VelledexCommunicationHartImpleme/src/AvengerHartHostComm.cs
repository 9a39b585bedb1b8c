/*
 * Forwards send, initialize, configuration-update and shutdown calls to an injected Avenger HART
 * comm object, and rewraps any exception from it as a StatusException with a communications-error
 * status, keeping the original as the inner exception. Send calls are serialized under a private
 * lock, so concurrent callers reach the comm object one at a time. A successful Initialize sets
 * the Initialized flag. UpdateHsiConfig forwards only while that flag is set, and a successful
 * Shutdown clears it. The static strings are configuration key names; the HSI and its provider in
 * this document read some of them.
 */
using System;
using System.Diagnostics;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.Communication.HartInterfaces.AvengerXP;
using Status = Velledex.CCS.Common.Status.Status;
using StatusException = Velledex.CCS.Common.Status.StatusException;
using StatusType = Velledex.CCS.Common.Status.StatusType;


namespace Velledex.Communication.HartImplementation.AvengerXP
{
    /// <summary>
    /// Host communications provider implementation for HART using Avenger XP Router
    /// </summary>
    public class AvengerHartHostComm : IAvengerHartHostComm
    {
        /// <summary>
        /// Key names for looking up values in an HSI configuration; Name, IsPrimaryMaster and
        /// MaxOutstandingRequests are read by AvengerHartHsi and AvengerHartHsiProvider.
        /// </summary>
        public static readonly string Name = "Name";
        public static readonly string IsPrimaryMaster = "IsPrimaryMaster"; 
        public static readonly string HartCommResponseTimeoutMs = "HartCommResponseTimeoutMs"; 
        public static readonly string Retries = "Retries";
        public static readonly string PollingRetries = "PollingRetries"; 
        public static readonly string PollingResponseTimeoutMs = "PollingResponseTimeoutMs"; 
        public static readonly string MaxOutstandingRequests = "MaxOutstandingRequests"; 
        public static readonly string SpiDevice = "SpiDevice";
        public static readonly string SpiChannelSelect = "SpiChannelSelect";
        public static readonly string UseMockSender = "UseMockSender"; 
        public static readonly string MockMsgStream = "MockMsgStream";
        public static readonly string CommLoggingEnabled = "CommLoggingEnabled"; 
        public static readonly string DiagnosticLoggingFolder = "DiagnosticLoggingFolder";
        public static readonly string LogHartDriverErrors = "LogHartDriverErrors";
        public static readonly string LogHartDriverWarnings = "LogHartDriverWarnings";

        /// <summary>
        /// Avenger HART comm used to send messages to the Avenger XP Router.
        /// </summary>
        public IAvengerHartComm AvengerHartComm { get; private set; }

        /// <summary>
        /// Lock object held for the whole of each Send, so a second sender blocks until the first
        /// call to AvengerHartComm.Send returns or throws.
        /// </summary>
        private readonly object _syncRequests = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public AvengerHartHostComm(IAvengerHartComm avengerHartComm)
        {
            // Every forwarding method dereferences AvengerHartComm, so it is rejected here rather
            // than failing later on first use.
            if (avengerHartComm == null)
            {
                throw new ArgumentNullException("avengerHartComm");
            }

            AvengerHartComm = avengerHartComm;
        }

        /// <summary>
        /// Sends a message to Avenger XP Router to send to the device.
        /// </summary>
        public void Send(HostSpecifierBase hostspec)
        {
            lock (_syncRequests)
            {
                // The "as" cast turns any specifier of another type into null, so both null and
                // non-Avenger specifiers end in the ArgumentNullException below.
                AvengerHartHostSpecifier avengerHostSpec = hostspec as AvengerHartHostSpecifier;

                if (avengerHostSpec == null)
                {
                    throw new ArgumentNullException("hartHostSpecifier");
                }

                // Any exception from the comm object is replaced by a StatusException carrying
                // CommunicationsErrors; callers catching only StatusException still see send
                // failures.
                try
                {
                    AvengerHartComm.Send(avengerHostSpec);
                }
                catch (Exception exc)
                {
                    Status status = new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Error, false);
                    throw new StatusException(status, "Exception calling Send to Avenger HartComm.", exc);
                }
            }
        }

        /// <summary>
        /// Initializes the Hsi Provider.
        /// </summary>
        public void Initialize(IHsiConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            try
            {
                AvengerHartComm.Initialize(configuration);
                // The flag is set only after the comm object initialized without throwing; a
                // failed Initialize leaves its earlier value unchanged.
                Initialized = true;
            }
            catch (Exception exc)
            {
                Status status = new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Error, false);
                throw new StatusException(status, "Exception while initializing Avenger Hart Comm.", exc);
            }
        }

        public void UpdateHsiConfig(IHsiConfiguration hsiConfiguration)
        {
            if (hsiConfiguration == null)
            {
                throw new ArgumentNullException("hsiConfiguration");
            }

            try
            {
                // Before a successful Initialize, or after Shutdown, a configuration change is
                // silently dropped rather than forwarded.
                if (Initialized)
                {
                    AvengerHartComm.UpdateHsiConfig(hsiConfiguration);
                }
            }
            catch (Exception exc)
            {
                Status status = new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Error, false);
                throw new StatusException(status, "Exception while calling UpdateHsiConfig for Avenger Hart Comm.", exc);
            }
        }

        /// <summary>
        /// Shutdown the Hsi Provider.
        /// </summary>
        public void Shutdown()
        {
            Trace.WriteLine("AvengerHartHostComm received shutdown");
            try
            {
                AvengerHartComm.Shutdown();
                // If AvengerHartComm.Shutdown throws, this line is skipped and Initialized stays
                // true, so later configuration updates are still forwarded.
                Initialized = false;
            }
            catch (Exception exc)
            {
                Status status = new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Error, false);
                throw new StatusException(status, "Exception while shutting down Avenger Hart Comm.", exc);
            }
        }

        /// <summary>
        /// Read by UpdateHsiConfig to decide whether a configuration change is passed on.
        /// </summary>
        public bool Initialized { get; private set; }

        public uint RetryDelayMs { get; protected set; }

        /// <summary>
        /// HOST connection event used to monitor the status of the comm solution.
        /// </summary>
        public event Action<string, bool> HostConnectionEvent;
    }
}

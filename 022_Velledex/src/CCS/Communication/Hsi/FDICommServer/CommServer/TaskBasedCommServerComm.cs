/*
 * Wraps a CommunicationBridge behind a task-based interface. InitializeAsync stores the
 * configuration and connects once. After that, SendAsync passes host specifiers to the bridge's
 * transfer and ScanAsync passes scan specifiers to its scan. The bridge and the initialized flag
 * are shared state, and sending or scanning throws a StatusException unless both are in place.
 * Bridge connection changes are relayed to HostConnectionEvent subscribers. ShutdownAsync clears
 * the flag, detaches the handler, shuts the bridge down and drops it, so a later InitializeAsync
 * builds a new bridge.
 */
namespace Velledex.CCS.Communication.Hsi.FDICommServer.CommServer
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
    using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.HsiServices.Interfaces;
    

    public class TaskBasedCommServerComm : ITaskBasedCommServerComm
    {
        /// <summary>
        /// Raised with a host name and connection state whenever the bridge reports a change, while
        /// the handler is attached between connecting and shutdown.
        /// </summary>
        public event Action<string, bool> HostConnectionEvent;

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

        public TaskBasedCommServerComm(ILogger logger, IDevicesCommSettings settings)
        {
            _logger = logger;
            _settings = settings;
        }

        #region Task-Based interface

        /// <summary>
        /// Returns true even when already initialized, and a repeat call ignores the new
        /// configuration. Initialized is set only after connecting finishes, so a connect that
        /// throws leaves the instance uninitialized and a later call tries again.
        /// </summary>
        public async Task<bool> InitializeAsync(IHsiConfiguration configuration)
        {
            if (!Initialized)
            {
                _configuration = configuration;
                await ConnectToCommServerAsync();
                Initialized = true;
            }

            return true;
        }

        public async Task<bool> SendAsync(HostSpecifierBase hostSpec)
        {
            if (hostSpec == null)
            {
                throw new ArgumentNullException(nameof(hostSpec));
            }

            if (communicationBridge == null || !Initialized)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.Failure, StatusType.Error), "SendAsync(): The instance of TaskBasedCommServerComm is not initialized.");
            }

            // The result is whatever the bridge's transfer reports.
            return await communicationBridge.TransferAsync(hostSpec);
        }

        public async Task<bool> ScanAsync(HostSpecifierBase hostSpec)
        {
            if (hostSpec == null)
            {
                throw new ArgumentNullException(nameof(hostSpec));
            }

            // A specifier that is not a ScanSpecifier becomes null here and reaches the same
            // exception as an uninitialized instance.
            var scanSpec = hostSpec as ScanSpecifier;

            if (communicationBridge != null && Initialized && scanSpec != null)
            { 
                await communicationBridge.ScanAsync(scanSpec);

                return true;
            }

            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.Failure, StatusType.Error), "ScanAsync(): The instance of TaskBasedCommServerComm is not initialized or the input is not in right type.");
        }

        public async Task<bool> ShutdownAsync()
        {
            const string ctx = "ShutdownAsync()";

            _logger.Log(new CommServerLogEntry($"{_ClassName}::{ctx}: (+)", TraceEventType.Information));

            try
            {
                // Cleared before the bridge shuts down, so sends and scans fail from here on even
                // if the shutdown below throws.
                Initialized = false;

                if (communicationBridge != null)
                {
                    // Detaching first keeps connection changes raised during shutdown from
                    // reaching HostConnectionEvent.
                    communicationBridge.ConnectionChanged -= HandleCommunicationBridgeConnectionChanged;
                    await communicationBridge.ShutdownAsync();
                    // immediately release resource for GC collection
                    communicationBridge = null;
                }
            }
            catch (Exception ex)
            {
                var status = new Status(StatusCodes.CommunicationManagerStatus.Failure, StatusType.Error);
                var entry = new CommServerLogEntry($"{_ClassName}::{ctx}: (-) ERROR - {ex.Message}", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                _logger.Log(entry);
                // Only the message and inner exception carry over, and the full exception is
                // logged above. If the bridge shutdown threw, the field still holds the bridge.
                throw new StatusException(status, ex.Message, ex.InnerException);
            }

            _logger.Log(new CommServerLogEntry($"{_ClassName}::{ctx}: (-)", TraceEventType.Information));

            return true;
        }

        #endregion // Task-Based interface

        #region private helpers

        async Task ConnectToCommServerAsync()
        {
            const string ctx = "ConnectToCommServerAsync()";

            _logger.Log(new CommServerLogEntry($"{_ClassName}::{ctx}: (+): - Connecting OPC-UA Server", TraceEventType.Information));

            // Creation and handler wiring happen under the lock, and an existing bridge is reused
            // rather than rebuilt.
            lock (_syncLock)
            {
                if (communicationBridge == null)
                {
                    communicationBridge = new CommunicationBridge(_logger, _configuration, _settings);
                }
                // Removing before adding leaves one subscription when connecting runs again on a
                // reused bridge, so each change is relayed once.
                communicationBridge.ConnectionChanged -= HandleCommunicationBridgeConnectionChanged;
                communicationBridge.ConnectionChanged += HandleCommunicationBridgeConnectionChanged;
            }

            // WhenAll over one task just awaits that task, and a failed connect propagates to
            // InitializeAsync.
            await Task.WhenAll(communicationBridge.ConnectAsync());

            _logger.Log(new CommServerLogEntry($"{_ClassName}::{ctx}: (-)", TraceEventType.Information));
        }

        void HandleCommunicationBridgeConnectionChanged(string hostName, bool state)
        {
            HostConnectionEvent?.Invoke(hostName, state);
        }

        #endregion // private helpers

        #region private data 

        /// <summary>
        /// Prefix for log messages, in the form Class::method.
        /// </summary>
        const string _ClassName = "TaskBasedCommServerComm";

        bool initialized = false;
        readonly object _syncLock = new object();

        readonly IDevicesCommSettings _settings = null;

        IHsiConfiguration _configuration = null;


        readonly ILogger _logger = null;
        
        private CommunicationBridge communicationBridge = null;
        #endregion // private data
    }
}

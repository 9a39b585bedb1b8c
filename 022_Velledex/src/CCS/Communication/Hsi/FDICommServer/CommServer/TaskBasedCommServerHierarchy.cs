/*
 * Exposes a device hierarchy scan through a CommunicationBridge that the class creates, connects
 * and tears down. InitializeAsync must run first: it builds the bridge once under a lock, sets the
 * initialized flag and then connects. GetHierarchyAsync gives the bridge a fresh ScanSpecifier and
 * turns any completion code other than None into an InvalidDeviceHierarchyItem. ShutdownAsync
 * closes the bridge and clears the flag, so a later InitializeAsync builds a new bridge. The
 * certificate query returns an empty string whenever no bridge is available.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.HsiServices.Interfaces;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using CommonStatus = Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.CommServer
{

    public class TaskBasedCommServerHierarchy : ITaskBasedHostHierarchy
    {

        /// <summary>
        /// Guards only the check-and-create step in InitializeAsync, so concurrent callers build at
        /// most one bridge; the other methods read the flag and the bridge without taking it.
        /// </summary>
        private readonly object _syncRoot = new object();

        #region ...initialized non-statics...

        private readonly ILogger _logger;

        /// <summary>
        /// Set only by the InitializeAsync call that creates a bridge, and read only when it is
        /// passed to the CommunicationBridge constructor.
        /// </summary>
        private IHsiConfiguration _configuration;

        private bool _initialized;

        /// <summary>
        /// Null until InitializeAsync runs and again after ShutdownAsync.
        /// </summary>
        private CommunicationBridge _communicationBridge;

        private readonly IDevicesCommSettings _devicesCommSettings;
        #endregion

        #region ...properties...

        public bool Initialized
        {
            get => _initialized;
            private set => _initialized = value;
        }
        #endregion

        /// <summary>
        /// Only stores the dependencies; no bridge exists yet, so a scan before InitializeAsync
        /// returns the not-initialized error item.
        /// </summary>
        public TaskBasedCommServerHierarchy(ILogger logger, IDevicesCommSettings settings)
        {
            _logger = logger;

            _devicesCommSettings = settings;
        }

        public async Task<HierarchyItem> GetHierarchyAsync()
        {
            _logger?.Log(new CommServerLogEntry("TaskBasedCommServerHierarchy::GetHierarchyAsync(): (+)",
                                                TraceEventType.Information));

            // create the host scan specifier
            ScanSpecifier scanSpecifier = new ScanSpecifier(null, 0, string.Empty);

            // Without initialization the bridge is never touched, and the caller gets an error
            // item carrying ServiceCommInitializationFailed.
            if (!Initialized)
            {
                scanSpecifier.Items = new InvalidDeviceHierarchyItem
                {
                    Status = new CommonStatus.Status(ScanServiceErrorCode.ServiceCommInitializationFailed,
                                                     CommonStatus.StatusType.Exception)
                };

                _logger?.Log(new CommServerLogEntry(
                    "TaskBasedCommServerHierarchy::GetHierarchyAsync(): (-) ERROR - " +
                    "TaskBasedCommServerHierarchy instance is not initialized",
                    TraceEventType.Error));

                return scanSpecifier.Items;
            }

            // The bridge reports back through the specifier: CompletionStatus picks the path
            // below, and on None the Items it filled in are returned unchanged.
            await _communicationBridge.ScanAsync(scanSpecifier);

            if (scanSpecifier.CompletionStatus == ScanServiceErrorCode.None)
            {
                _logger?.Log(new CommServerLogEntry("TaskBasedCommServerHierarchy::GetHierarchyAsync(): (-)",
                                                    TraceEventType.Information));

                return scanSpecifier.Items;
            }

            // Any other code discards whatever Items holds and returns an item with that code as
            // an exception status; the branches below only choose the log message and level.
            scanSpecifier.Items = new InvalidDeviceHierarchyItem
            {
                Status = new CommonStatus.Status(scanSpecifier.CompletionStatus,
                                                 CommonStatus.StatusType.Exception)
            };

            // DeviceOperationInProgress and ScanServiceNotInitialized are logged as warnings with
            // a hint for the user, while OperationAborted and every other code are logged as
            // errors.
            if (scanSpecifier.CompletionStatus == ScanServiceErrorCode.DeviceOperationInProgress)
            {
                _logger?.Log(new CommServerLogEntry(
                    $"TaskBasedCommServerHierarchy::GetHierarchy(): (-) - Please scan device again",
                    TraceEventType.Warning));
            }
            else if (scanSpecifier.CompletionStatus == ScanServiceErrorCode.ScanServiceNotInitialized)
            {
                _logger?.Log(new CommServerLogEntry(
                    $"TaskBasedCommServerHierarchy::GetHierarchyAsync(): (-) - Please check if OPC UA channel is activated",
                    TraceEventType.Warning));
            }
            else if (scanSpecifier.CompletionStatus == ScanServiceErrorCode.OperationAborted)
            {
                _logger?.Log(new CommServerLogEntry(
                    $"TaskBasedCommServerHierarchy::GetHierarchyAsync(): (-) - Scanning is aborted",
                    TraceEventType.Error));
            }
            else
            {
                _logger?.Log(new CommServerLogEntry(
                    $"TaskBasedCommServerHierarchy::GetHierarchyAsync(): (-) - Scanning device failed",
                    TraceEventType.Error));
            }

            return scanSpecifier.Items;
        }

        public async Task<bool> ShutdownAsync()
        {
            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHierarchy::ShutdownAsync(): (+)",
                                               TraceEventType.Information));

            // A null bridge means the instance was never initialized or has already been shut
            // down, so nothing is closed and the method still returns true.
            if (_communicationBridge != null)
            {
                await _communicationBridge.ShutdownAsync().ConfigureAwait(false);
                // Clearing the field makes a repeated shutdown a no-op. Initialized is reset, so
                // InitializeAsync rebuilds the bridge and a later scan reports not initialized.
                Initialized = false;
                _communicationBridge = null;
            }

            _logger.Log(new CommServerLogEntry("TaskBasedCommServerHierarchy::ShutdownAsync(): (-)",
                                               TraceEventType.Information));

            return true;
        }

        /// <summary>
        /// Initialize the communication server instance
        /// </summary>
        /// <param name="configuration">host configuration interface</param>
        /// <returns>true/false</returns>
        public async Task<bool> InitializeAsync(IHsiConfiguration configuration)
        {
            _logger?.Log(new CommServerLogEntry("TaskBasedCommServerHierarchy::InitializeAsync(): (+)",
                                                TraceEventType.Information));

            // await is not allowed inside a lock, so only the creation is serialized here and
            // ConnectAsync runs after the lock is released.
            lock (_syncRoot)
            {
                // A repeated call on an initialized instance keeps the existing bridge and
                // configuration and ignores the new configuration argument.
                if (!Initialized)
                {
                    _configuration = configuration;

                    _communicationBridge = new CommunicationBridge(_logger, _configuration, _devicesCommSettings);

                    if (_communicationBridge != null)
                    {
                        Initialized = true;
                    }
                }
            }

            if (!Initialized)
            {
                _logger?.Log(new CommServerLogEntry(
                    $"TaskBasedCommServerHierarchy::InitializeAsync(): (-) ERROR - not able to create CommunicationBridge instance",
                    TraceEventType.Error));

                return false;
            }

            // If ConnectAsync throws, the exception is logged and rethrown while Initialized stays
            // true, so a later InitializeAsync skips creation and connects the same bridge again.
            try
            {
                await _communicationBridge.ConnectAsync();
            }
            catch (Exception ex)
            {
                CommServerLogEntry logEntry = new CommServerLogEntry($"TaskBasedCommServerHierarchy::InitializeAsync(): (-) ERROR", TraceEventType.Error);

                logEntry.ExtendedProperties.Add("Exception", ex);

                _logger?.Log(logEntry);

                throw;
            }

            _logger?.Log(new CommServerLogEntry("TaskBasedCommServerHierarchy::InitializeAsync(): (-)",
                                                TraceEventType.Information));
            return _initialized;
        }

        public async Task<string> GetUntrustedOpcUaServerCertificateAsync()
        {

            // Before initialization or after shutdown the result is an empty string, not an
            // exception.
            return !Initialized || _communicationBridge == null
                        ? string.Empty
                        : await _communicationBridge.GetUntrustedOpcUaServerCertificateAsync();
        }
    }
}

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Opc.Ua;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using CommunicationManagerStatus = Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.CommServer
{
    /// <summary>
    /// Bridge from the FDI comm-server HSI to one FDI Communication Server, through GenericFdiCommServer: connects to
    /// the server the HSI configuration names and initializes it, scans all its communication devices into one
    /// hierarchy, transfers requests and waits for their completion, and reports the connection's changes.
    /// </summary>
    public class CommunicationBridge
    {
        private const string LogCategory = "Communication Bridge";

        private readonly ILogger _logger;
        private readonly GenericHsiConfiguration _configuration;
        private readonly GenericFdiCommServer _commServer;
        private readonly string _name;
        private readonly object _connectionLock = new object();
        private bool _connected;

        /// <summary>
        /// Raised with the HSI's name when the connection to the server is made (true) or lost (false).
        /// </summary>
        public event Action<string, bool> ConnectionChanged;

        public CommunicationBridge(ILogger logger, IHsiConfiguration configuration, IDevicesCommSettings settings)
        {
            _logger = logger;
            _configuration = new GenericHsiConfiguration(configuration);
            _name = configuration.Get("Name", string.Empty);
            _commServer = new GenericFdiCommServer(logger, configuration, settings);
            _commServer.ConnectionStatusUpdate += OnConnectionStatusUpdate;
            _commServer.MethodCallCompleted += OnMethodCallCompleted;
        }

        /// <summary>
        /// Connects to the server at the configured address and port and initializes it; throws a StatusException
        /// when either fails.
        /// </summary>
        public Task ConnectAsync()
        {
            return Task.Run(() =>
            {
                Log("ConnectAsync(): (+)", TraceEventType.Information);
                if (!_commServer.ConnectOpcuaServer(_configuration.CommServerIpAddress, _configuration.PortNumber))
                {
                    throw new StatusException(new Status(CommunicationManagerStatus.ConnectionFailure, StatusType.Communication, false),
                        $"The FDI Communication Server at {_configuration.CommServerIpAddress}:{_configuration.PortNumber} can't be connected.");
                }

                Status initialized = _commServer.Initialize();
                if (!initialized.IsSuccessful || Convert.ToInt32(initialized.StatusData) != (int)InitializeServiceErrorCode.Success)
                {
                    throw new StatusException(initialized, "The FDI Communication Server can't be initialized.");
                }

                SetConnected(true);
                Log("ConnectAsync(): (-)", TraceEventType.Information);
            });
        }

        /// <summary>
        /// Scans every communication device of the server (a fresh scan: ResetScan, then Scan) and puts one item per
        /// device, holding the devices found there, into the specifier. The completion status is the first scan's
        /// error other than Success; NotConnectedToNetwork without a connection, OperationAborted when a call fails.
        /// </summary>
        public Task ScanAsync(ScanSpecifier scanSpecifier)
        {
            return Task.Run(() =>
            {
                Log("ScanAsync(): (+)", TraceEventType.Information);
                if (!_commServer.Connected())
                {
                    scanSpecifier.CompletionStatus = ScanServiceErrorCode.NotConnectedToNetwork;
                    Log("ScanAsync(): (-) ERROR - not connected to the FDI Communication Server", TraceEventType.Error);
                    return;
                }

                var root = new HierarchyItem { HostPath = string.Empty };
                var completion = ScanServiceErrorCode.Success;
                try
                {
                    foreach (string channel in _commServer.GetServerCommunicationDevices().Keys.ToList())
                    {
                        _commServer.ResetScan(channel);
                        Status scanned = _commServer.Scan(channel, out XmlElement topology);
                        var code = (ScanServiceErrorCode)Convert.ToInt32(scanned.StatusData);
                        if (code != ScanServiceErrorCode.Success)
                        {
                            Log($"ScanAsync(): scan of {channel} ended with {code}", TraceEventType.Warning);
                            if (completion == ScanServiceErrorCode.Success)
                            {
                                completion = code;
                            }

                            continue;
                        }

                        HierarchyItem devices = _commServer.ScanResult(topology, channel);
                        if (devices != null)
                        {
                            root.AddItem(devices);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var entry = new CommServerLogEntry($"CommunicationBridge::ScanAsync(): ERROR - {ex.Message}", LogCategory, TraceEventType.Error);
                    entry.ExtendedProperties.Add("Exception", ex);
                    _logger?.Log(entry);
                    completion = ScanServiceErrorCode.OperationAborted;
                }

                scanSpecifier.Items = root;
                scanSpecifier.CompletionStatus = completion;
                Log($"ScanAsync(): (-) {completion}", TraceEventType.Information);
            });
        }

        /// <summary>
        /// Starts the transfer of the specifier's request to the device at its host path and waits until the request
        /// is completed (by the protocol handler when the server answers), at most the request's timeout or else the
        /// configured transfer timeout from the start. A transfer that can't be made or gets no answer in time throws a
        /// StatusException.
        /// </summary>
        public async Task<bool> TransferAsync(HostSpecifierBase hostSpecifier)
        {
            var transfer = hostSpecifier as TransferSpecifier;
            if (transfer == null)
            {
                throw new StatusException(new Status(CommunicationManagerStatus.InvalidParameter, StatusType.Communication, false), "TransferAsync(): the input is not a TransferSpecifier.");
            }

            HsiRequestBase request = transfer.SendHsiRequest;
            int timeoutMs = transfer.TimeoutMs > 0 ? (int)transfer.TimeoutMs : _configuration.TransferTimeout;
            Task<bool> answer = Task.Run(() => request.AsyncResult.AsyncWaitHandle.WaitOne(timeoutMs));
            Task started = _commServer.BeginTransfer(transfer.HostPath, request.Specifier.RequestData, transfer);
            if (await Task.WhenAny(started, answer).ConfigureAwait(false) == started)
            {
                // A transfer that could not be made ends here with its StatusException.
                await started.ConfigureAwait(false);
            }

            if (!await answer.ConfigureAwait(false))
            {
                throw new StatusException(new Status(CommunicationManagerStatus.CommunicationTimeout, StatusType.Communication, false),
                    $"TransferAsync(): no answer from {transfer.HostPath} within {timeoutMs} ms.");
            }

            return true;
        }

        /// <summary>
        /// Closes the session to the server and shuts the server client down.
        /// </summary>
        public async Task ShutdownAsync()
        {
            Log("ShutdownAsync(): (+)", TraceEventType.Information);
            _commServer.ConnectionStatusUpdate -= OnConnectionStatusUpdate;
            _commServer.MethodCallCompleted -= OnMethodCallCompleted;
            await _commServer.DisconnectOpcuaSessionAsync().ConfigureAwait(false);
            _commServer.Shutdown();
            Log("ShutdownAsync(): (-)", TraceEventType.Information);
        }

        /// <summary>
        /// The description of the server certificate the last connection refused as untrusted, or an empty string.
        /// </summary>
        public Task<string> GetUntrustedOpcUaServerCertificateAsync()
        {
            return _commServer.GetUntrustedOpcUaServerCertificateAsync();
        }

        private void OnConnectionStatusUpdate(object sender, ServerState state)
        {
            Log($"OnConnectionStatusUpdate(): server state {state}", TraceEventType.Information);
            SetConnected(state == ServerState.Running);
        }

        /// <summary>
        /// A transfer's method call completed: the protocol handler completes the request from the call's outputs.
        /// </summary>
        private void OnMethodCallCompleted(object sender, MethodCompletionEventArgs args)
        {
            var transfer = args.Identifier as TransferSpecifier;
            if (transfer == null)
            {
                return;
            }

            try
            {
                _commServer.TransferCompleted(transfer, args);
            }
            catch (Exception ex)
            {
                var entry = new CommServerLogEntry($"CommunicationBridge::OnMethodCallCompleted(): ERROR - {ex.Message}", LogCategory, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                _logger?.Log(entry);
            }
        }

        private void SetConnected(bool connected)
        {
            lock (_connectionLock)
            {
                if (_connected == connected)
                {
                    return;
                }

                _connected = connected;
            }

            ConnectionChanged?.Invoke(_name, connected);
        }

        private void Log(string message, TraceEventType severity)
        {
            _logger?.Log(new CommServerLogEntry("CommunicationBridge::" + message, LogCategory, severity));
        }
    }
}

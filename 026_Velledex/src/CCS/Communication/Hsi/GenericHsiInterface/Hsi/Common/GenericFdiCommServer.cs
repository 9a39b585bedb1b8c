/*
 * Wraps an OPC UA client session so the program can call FDI communication-server methods
 * (Initialize, Reset, Scan, ResetScan, Connect, Disconnect, Transfer) and read a Modbus
 * configuration from the server's variables. ConnectOpcuaServer must run first. It connects,
 * caches the server's browsed node references as a flat list, builds the device dictionary and
 * reads the configuration. Each service method then looks up its method node and owning MethodSet
 * object in that cached list and calls it through the client wrapper. Synchronous calls turn the
 * server's integer ServiceError output into a Status. BeginTransfer connects a relation once and
 * then only starts an asynchronous call, and keep-alive and call-completion events from the
 * wrapper are re-raised as ConnectionStatusUpdate and MethodCallCompleted.
 */
#region Using Directives

using Velledex.CCS.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

#endregion

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public class GenericFdiCommServer : IGenericFdiCommServer
    {

        #region local events and delegates

        /// <summary>
        ///     Indicates if status changed for the underlying session.
        /// </summary>
        public event EventHandler<ServerState> ConnectionStatusUpdate;

        /// <summary>
        ///     A call to a method on the server has completed.
        /// </summary>
        public event EventHandler<CallCompletedEventArgs> MethodCallCompleted;

        #endregion


        #region local instance constants

        /// <summary>
        /// Endpoint used by every ConnectOpcuaServer call; no member of this class accepts another
        /// endpoint.
        /// </summary>
        private const string DefaultServerEndpointUri = "opc.tcp://localhost:7001/MideTix";
        /// <summary>
        /// Type id given to each ExtensionObject that BeginTransfer builds from an
        /// EddDataTypeInfo's bytes; method lookup does not use it.
        /// </summary>
        private static readonly ExpandedNodeId MethodSetNodeId = new ExpandedNodeId(2213u);

        #endregion

        #region local instance variables

        /// <summary>
        /// Held only around the session-connected checks in ResetScan and Disconnect, and released
        /// before the method lookup and call that follow.
        /// </summary>
        private readonly object _objLockConfiguration = new object();
        /// <summary>
        /// Guards _serverNodeRefDescList and ServerCommunicationDevices, which are replaced
        /// together on connect and initialize and cleared together on shutdown. Where locks nest in
        /// this class, _lockTransfer or _lockConnect is taken first and _objLockScan second, never
        /// the reverse.
        /// </summary>
        private readonly object _objLockScan = new object();
        /// <summary>
        /// Records which communication relations have been connected, keyed by the full decoded
        /// commRelId text. BeginTransfer adds an entry only after Connect succeeds and skips
        /// Connect for keys already present. Guarded by _lockConnect and emptied by Shutdown, so
        /// the first transfer after a shutdown connects again.
        /// </summary>
        private readonly Dictionary<string, ModbusDeviceInformation> _modbusDeviceInfo = new Dictionary<string, ModbusDeviceInformation>();
        /// <summary>
        /// Serializes the Scan and ResetScan method calls and every write of
        /// CommServerConfiguration, so a configuration refresh never overlaps one of those scan
        /// calls.
        /// </summary>
        private readonly object _lockTransfer = new object();
        /// <summary>
        /// Guards _modbusDeviceInfo. BeginTransfer holds it across the whole Connect call, so
        /// concurrent first transfers for one relation result in a single Connect.
        /// </summary>
        private readonly object _lockConnect = new object();

        private readonly ILogger _logger;
        private readonly OpcUaClient _opcuaClient;
        /// <summary>
        /// GetMethodNParentFromRefDescList depends on the order of this list, because a method's
        /// owning MethodSet is taken to be the nearest MethodSet object listed before it.
        /// </summary>
        private List<ReferenceDescription> _serverNodeRefDescList { get; set; }  // memory for reference description list of server node 
        /// <summary>
        /// Keys are the device part after the colon in a commRelId, as BeginTransfer uses them;
        /// null until ConnectOpcuaServer succeeds.
        /// </summary>
        private Dictionary<string, ExpandedNodeId> ServerCommunicationDevices { get; set; }  // memory for list of communication device IDs

        #endregion
        #region constructor

        /// <summary>
        /// Only builds and wires the client wrapper. No server connection is made until
        /// ConnectOpcuaServer is called, and every service method needs the reference list that
        /// call fills.
        /// </summary>
        public GenericFdiCommServer(ILogger logger, string certDir)
        {
            // memorize local references

            _logger = logger;

            // initialize the client wrapper
            _opcuaClient = new OpcUaSessionClient(_logger);

            // The certificate directory is handed to the wrapper before any Connect call.
            _opcuaClient.Certificates(certDir);
            // Attached once for the lifetime of this instance; nothing in this class detaches
            // either handler.
            _opcuaClient.SessionKeepAlive += Session_KeepAlive;
            _opcuaClient.MethodCallCompleted += Session_CallCompleted;

        }

        #endregion

        /// <summary>
        /// Set by ConnectOpcuaServer and by an Initialize whose ServiceError is 0. Holds null when
        /// ReadServerConfiguration could not read a full set of values.
        /// </summary>
        private ModbusConfiguration CommServerConfiguration { get; set; }

        #region local instance methods

        #region connection management state and session info methods

        /// <summary>
        /// Returns null when the client wrapper is missing. ResetScan and Disconnect test the
        /// result before calling, and Session_KeepAlive compares it with the event sender.
        /// </summary>
        public Session GetSession()
        {
            return _opcuaClient?.GetSession();
        }

        /// <summary>
        /// Return node information for communication devices, or null 
        /// </summary>
        /// <returns>node information for communication devices</returns>
        public Dictionary<string, ExpandedNodeId> GetServerCommunicationDevices()
        {
            // Hands out the cached dictionary instance itself. A caller's reference is emptied
            // when Shutdown clears it and goes stale when a later connect or initialize replaces
            // it.
            return ServerCommunicationDevices;
        }

        /// <summary>
        /// Returns false without touching the caches when the client is missing or the connect
        /// fails. On success it rebuilds the cached references, the device dictionary and the
        /// configuration, so calling it again refreshes all three.
        /// </summary>
        public bool ConnectOpcuaServer()
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::ConnectOpcuaServer(): (+)", "FDI Method", TraceEventType.Information));

            if (_opcuaClient == null)
                return false;

            if (!_opcuaClient.Connect(DefaultServerEndpointUri))
                return false;

            // The browse runs before the lock is taken, so the network round trip does not block
            // concurrent method lookups; only the swap of the list and device dictionary happens
            // under _objLockScan.
            List<ReferenceDescription> referenceDescriptions = _opcuaClient.BrowseServerNodeReferences();
            lock (_objLockScan)
            {
                _serverNodeRefDescList = referenceDescriptions;  // replace existing list, if any

                // re-create dictionary of server communication device IDs
                ServerCommunicationDevices = _opcuaClient.GetCommunicationDevices();
            }

            // Taken after _objLockScan is released. ReadServerConfiguration then takes
            // _objLockScan inside, which keeps the _lockTransfer-then-_objLockScan order.
            lock (_lockTransfer)
                CommServerConfiguration = ReadServerConfiguration();

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::ConnectOpcuaServer(): (-)", "FDI Method", TraceEventType.Information));
            return true;
        }

        #endregion

        #region General FDI Service Methods

        /// <summary>
        /// Calls the server's Initialize method, taking the first one found anywhere in the cached
        /// list. It returns a Status built from the single integer ServiceError output and the
        /// call's status code. When the method is missing or its output cannot be read, the Failed
        /// preset is returned, not thrown.
        /// </summary>
        public Status Initialize()
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Initialize(): (+)", "FDI Method", TraceEventType.Information));
            Status returnStatus = new Status(InitializeServiceErrorCode.Failed, Velledex.CCS.Common.Status.StatusType.Error, false);
            try
            {
                NodeId methodNodeId;
                NodeId parentMethodNodeId;

                // Passing null as the channel makes the lookup take the first reference named
                // Initialize in the whole list, not one under a particular device.
                if (!GetMethodNParentFromRefDescList("Initialize", null, out methodNodeId, out parentMethodNodeId) || methodNodeId == NodeId.Null || parentMethodNodeId == NodeId.Null)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Initialize(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                }
                else
                {
                    CallMethodResultCollection callMethodResultCollection = null;
                    _opcuaClient.CallMethod(parentMethodNodeId, methodNodeId, null, ref callMethodResultCollection);

                    // Only the first call result is inspected, and it must hold exactly one output
                    // argument, the ServiceError.
                    if (callMethodResultCollection == null || callMethodResultCollection[0].OutputArguments == null || callMethodResultCollection[0].OutputArguments.Count != 1)
                    {
                        _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Initialize(): ERROR - invalid OutputArguments", "FDI Method", TraceEventType.Error));
                    }
                    else
                    {
                        Variant serviceErrorVariant = callMethodResultCollection[0].OutputArguments[0];
                        int serviceError;
                        if (serviceErrorVariant.Value == null)
                        {
                            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Initialize(): ERROR - invalid ServiceError (null)", "FDI Method", TraceEventType.Error));
                        }
                        else if (!int.TryParse(serviceErrorVariant.Value.ToString(), out serviceError))
                        {
                            _logger?.Log(new BridgeLogEntry($"GenericFdiCommServer::Initialize(): ERROR - unable to parse ServiceError {serviceErrorVariant.Value.ToString()} to integer type", "FDI Method", TraceEventType.Error));
                        }
                        else
                        {
                            // The ServiceError becomes the status value and the call's OPC UA
                            // status code decides the boolean. For example, ServiceError 0 with a
                            // good code gives Status(0, Error, true), while ServiceError 3 with a
                            // good code gives Status(3, Error, true) and skips the refresh below.
                            returnStatus = new Status(serviceError, Velledex.CCS.Common.Status.StatusType.Error, StatusCode.IsGood(callMethodResultCollection[0].StatusCode));
                            if (serviceError != 0)
                            {
                                _logger?.Log(new BridgeLogEntry($"GenericFdiCommServer::Initialize(): ERROR - ServiceError is {serviceError}", "FDI Method", TraceEventType.Error));
                            }
                            else
                            {
                                // After a zero ServiceError, the cached references, device
                                // dictionary and configuration are rebuilt the same way
                                // ConnectOpcuaServer builds them, so later lookups use the
                                // server's address space as browsed after the call.
                                List<ReferenceDescription> referenceDescriptions = _opcuaClient.BrowseServerNodeReferences();
                                lock (_objLockScan)
                                {
                                    _serverNodeRefDescList = referenceDescriptions;

                                    ServerCommunicationDevices = _opcuaClient.GetCommunicationDevices();
                                }

                                lock (_lockTransfer)
                                    CommServerConfiguration = ReadServerConfiguration();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the refresh above, is logged with the
                // exception attached. It is then thrown as a StatusException carrying returnStatus
                // as it stood: the Failed preset unless a ServiceError had already been parsed.
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::Initialize(): (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                throw new StatusException(returnStatus, e.Message, e.InnerException);
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Initialize(): (-)", "FDI Method", TraceEventType.Information));
            return returnStatus;
        }

        /// <summary>
        /// Same call pattern as Initialize, for the server's Reset method, with an extra check that
        /// the client wrapper exists and no cache refresh afterwards; Shutdown calls it before
        /// disconnecting.
        /// </summary>
        public Status Reset()
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Reset(): (+)", "FDI Method", TraceEventType.Information));
            Status returnStatus = new Status(ResetServiceErrorCode.Failed, Velledex.CCS.Common.Status.StatusType.Error, false);
            try
            {
                NodeId methodNodeId;
                NodeId parentMethodNodeId;

                if (!GetMethodNParentFromRefDescList("Reset", null, out methodNodeId, out parentMethodNodeId) || methodNodeId == NodeId.Null || parentMethodNodeId == NodeId.Null)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Reset(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                }
                else if (_opcuaClient == null)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Reset(): ERROR - OPC UA client wrapper not available", "FDI Method", TraceEventType.Error));
                }
                else
                {
                    CallMethodResultCollection callMethodResultCollection = null;
                    _opcuaClient.CallMethod(parentMethodNodeId, methodNodeId,
                        null, ref callMethodResultCollection);

                    if (callMethodResultCollection == null || callMethodResultCollection[0].OutputArguments == null || callMethodResultCollection[0].OutputArguments.Count != 1)
                    {
                        _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Reset(): ERROR - invalid OutputArguments", "FDI Method", TraceEventType.Error));
                    }
                    else
                    {
                        Variant serviceErrorVariant = callMethodResultCollection[0].OutputArguments[0];
                        int serviceError;

                        if (serviceErrorVariant.Value == null)
                        {
                            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Reset(): ERROR - invalid ServiceError (null)", "FDI Method", TraceEventType.Error));
                        }
                        else if (!int.TryParse(serviceErrorVariant.Value.ToString(), out serviceError))
                        {
                            _logger?.Log(new BridgeLogEntry($"GenericFdiCommServer::Reset(): ERROR - unable to parse ServiceError {serviceErrorVariant.Value.ToString()} to integer type", "FDI Method", TraceEventType.Error));
                        }
                        else
                        {
                            // The boolean comes only from the call's status code, so a nonzero
                            // ServiceError with a good code still returns a Status whose third
                            // argument is true.
                            returnStatus = new Status(serviceError, Velledex.CCS.Common.Status.StatusType.Error, StatusCode.IsGood(callMethodResultCollection[0].StatusCode));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::Reset: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                // Callers receive the preset or parsed status inside the exception, not as a
                // return value.
                throw new StatusException(returnStatus, e.Message, e.InnerException);
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Reset(): (-)", "FDI Method", TraceEventType.Information));
            return returnStatus;
        }

        #endregion


        #region HART FDI Service Methods

        /// <summary>
        /// Runs the Scan method found under the given channel, holding _lockTransfer for both the
        /// lookup and the call. The server must return two outputs: index 0 the scan result and
        /// index 1 the ServiceError. The XML is handed out only when ServiceError is 0 and the
        /// value is an XmlElement; in every other case xmlElement stays null.
        /// </summary>
        public Status Scan(ExpandedNodeId channel, out System.Xml.XmlElement xmlElement)
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Scan(): (+)", "FDI Method", TraceEventType.Information));
            Status returnStatus = new Status(ScanServiceErrorCode.NotInitialized, Velledex.CCS.Common.Status.StatusType.Error, false);
            xmlElement = null;
            try
            {
                lock (_lockTransfer)
                {
                    NodeId methodNodeId;
                    NodeId parentMethodNodeId;

                    if (!GetMethodNParentFromRefDescList("Scan", channel, out methodNodeId, out parentMethodNodeId) || methodNodeId == NodeId.Null || parentMethodNodeId == NodeId.Null)
                    {
                        _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Scan(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                        // A missing Scan method is reported as NotConnectedToNetwork instead of
                        // the NotInitialized preset.
                        returnStatus = new Status(ScanServiceErrorCode.NotConnectedToNetwork, Velledex.CCS.Common.Status.StatusType.Error, false);
                    }
                    else
                    {
                        CallMethodResultCollection callMethodResultCollection = null;
                        _opcuaClient.CallMethod(parentMethodNodeId, methodNodeId, null, ref callMethodResultCollection);

                        // Exactly two output arguments are required; any other count keeps the
                        // NotInitialized preset.
                        if (callMethodResultCollection == null || callMethodResultCollection[0].OutputArguments == null || callMethodResultCollection[0].OutputArguments.Count != 2)
                        {
                            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Scan(): ERROR - invalid OutputArguments", "FDI Method", TraceEventType.Error));
                        }
                        else
                        {
                            Variant serviceErrorVariant = callMethodResultCollection[0].OutputArguments[1];
                            int serviceError;

                            if (serviceErrorVariant.Value == null)
                            {
                                _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Scan(): ERROR - invalid ServiceError (null)", "FDI Method", TraceEventType.Error));
                            }
                            else if (!int.TryParse(serviceErrorVariant.Value.ToString(), out serviceError))
                            {
                                _logger?.Log(new BridgeLogEntry($"GenericFdiCommServer::Scan(): ERROR - unable to parse ServiceError {serviceErrorVariant.Value.ToString()} to integer type", "FDI Method", TraceEventType.Error));
                            }
                            else
                            {
                                returnStatus = new Status(serviceError, Velledex.CCS.Common.Status.StatusType.Error, StatusCode.IsGood(callMethodResultCollection[0].StatusCode));

                                if (serviceError != 0)
                                {
                                    // ScanAgain is returned like any other nonzero code, but it is
                                    // the only one not logged as an error.
                                    if (serviceError != (int)ScanServiceErrorCode.ScanAgain)
                                        _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Scan(): ERROR - ServiceError is " + serviceError, "FDI Method", TraceEventType.Error));
                                }
                                else
                                {
                                    Variant commXmlVariant = callMethodResultCollection[0].OutputArguments[0];

                                    // Any other value type leaves xmlElement null even though the
                                    // returned status carries ServiceError 0.
                                    if (commXmlVariant.Value is System.Xml.XmlElement)
                                        xmlElement = (System.Xml.XmlElement)commXmlVariant.Value;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::Scan: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                // On an exception the status is replaced by Aborted before throwing, so a
                // ServiceError parsed earlier is not passed on.
                returnStatus = new Status(ScanServiceErrorCode.Aborted, Velledex.CCS.Common.Status.StatusType.Error, false);
                throw new StatusException(returnStatus, e.Message, e.InnerException);
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Scan(): (-)", "FDI Method", TraceEventType.Information));
            return returnStatus;
        }

        /// <summary>
        /// Returns the NotInitialized preset without calling the server when there is no connected
        /// session. A missing method gives NotConnected, and an unreadable result keeps the preset
        /// without the log entries Scan writes.
        /// </summary>
        public Status ResetScan(ExpandedNodeId channel)
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::ResetScan(): (+)", "FDI Method", TraceEventType.Information));
            Status returnStatus = new Status(ResetScanServiceErrorCode.NotInitialized, Velledex.CCS.Common.Status.StatusType.Error, false);

            lock (_objLockConfiguration)
            {
                Opc.Ua.Client.Session session = GetSession();
                if (session == null || !session.Connected)
                    return returnStatus;
            }

            try
            {
                lock (_lockTransfer)
                {
                    NodeId methodNodeId;
                    NodeId parentMethodNodeId;

                    if (!GetMethodNParentFromRefDescList("ResetScan", channel, out methodNodeId, out parentMethodNodeId) || methodNodeId == NodeId.Null || parentMethodNodeId == NodeId.Null)
                    {
                        returnStatus = new Status(ResetScanServiceErrorCode.NotConnected, Velledex.CCS.Common.Status.StatusType.Error, false);
                    }
                    else
                    {
                        CallMethodResultCollection callMethodResultCollection = null;
                        _opcuaClient.CallMethod(parentMethodNodeId, methodNodeId, null, ref callMethodResultCollection);

                        // A missing or malformed result, or a ServiceError that is null or not an
                        // integer, is not logged; the status stays as it was set before the call.
                        if (callMethodResultCollection != null && callMethodResultCollection[0].OutputArguments != null && callMethodResultCollection[0].OutputArguments.Count == 1)
                        {
                            Variant serviceErrorVariant = callMethodResultCollection[0].OutputArguments[0];

                            int serviceError;
                            if (serviceErrorVariant.Value != null && int.TryParse(serviceErrorVariant.Value.ToString(), out serviceError))
                                returnStatus = new Status(serviceError, Velledex.CCS.Common.Status.StatusType.Error, StatusCode.IsGood(callMethodResultCollection[0].StatusCode));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::ResetScan: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                returnStatus = new Status(ResetScanServiceErrorCode.NotConnected, Velledex.CCS.Common.Status.StatusType.Error, false);
                // Exceptions are reported as NotConnected, the same code used when the method is
                // not found.
                throw new StatusException(returnStatus, e.Message, e.InnerException);
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::ResetScan(): (-)", "FDI Method", TraceEventType.Information));
            return returnStatus;
        }

        /// <summary>
        /// Tears down in a fixed order: forget the connected relations, call the server's Reset
        /// while the session still exists, disconnect, then empty the cached references and device
        /// dictionary.
        /// </summary>
        public void Shutdown()
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Shutdown(): (+)", "FDI Method", TraceEventType.Information));

            lock (_lockConnect)
            {
                // Cleared first under _lockConnect, so any BeginTransfer after shutdown calls
                // Connect again for its relation.
                if (_modbusDeviceInfo != null && _modbusDeviceInfo.Count > 0)
                    _modbusDeviceInfo.Clear();
            }

            // Reset runs before Disconnect because calling the server's method needs the session.
            // A failed Reset is already logged there and does not stop the disconnect below.
            try
            {
                Reset();
            }
            catch (StatusException)
            {
            }

            // Null-conditional, so a missing client wrapper only skips the disconnect.
            _opcuaClient?.Disconnect();

            lock (_objLockScan)
            {
                // Clear empties the same list and dictionary instances, so method lookups
                // afterwards find nothing until ConnectOpcuaServer or Initialize assigns new ones.
                if (_serverNodeRefDescList != null && _serverNodeRefDescList.Count > 0)
                    _serverNodeRefDescList.Clear();

                if (ServerCommunicationDevices != null && ServerCommunicationDevices.Count > 0)
                    ServerCommunicationDevices.Clear();
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Shutdown(): (-)", "FDI Method", TraceEventType.Information));
        }

        #endregion

        #region Modbus FDI Service Methods

        /// <summary>
        /// Calls the server's Connect method under the channel's MethodSet with commRelId and
        /// address as inputs. It returns a successful Status only when the ServiceError equals
        /// ConnectServiceErrorCode.Good. BeginTransfer calls it once per new relation while holding
        /// _lockConnect.
        /// </summary>
        public Status Connect(byte[] commRelId, byte[] address, ExpandedNodeId channel)
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): (+)", "FDI Method", TraceEventType.Information));
            Status returnStatus = new Status(ConnectServiceErrorCode.FailedCancelled, Velledex.CCS.Common.Status.StatusType.Error, false);

            // An empty relation id is rejected before any lookup, returning the FailedCancelled
            // preset.
            if (commRelId.Length == 0)
            {
                _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
                return returnStatus;
            }

            try
            {
                NodeId methodNodeId;
                NodeId parentMethodNodeId;

                if (!GetMethodNParentFromRefDescList("Connect", channel, out methodNodeId, out parentMethodNodeId) || methodNodeId == NodeId.Null || parentMethodNodeId == NodeId.Null)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                    // A missing method is reported as FailedDeviceNotFound.
                    returnStatus = new Status(ConnectServiceErrorCode.FailedDeviceNotFound, Velledex.CCS.Common.Status.StatusType.Error, false);
                }
                else
                {
                    // Inputs go in this order, relation id then address, as two byte-array
                    // variants.
                    VariantCollection inputArguments = new VariantCollection { commRelId, address };
                    if (_opcuaClient == null)
                    {
                        _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): ERROR - OPC UA client wrapper not available", "FDI Method", TraceEventType.Error));
                    }
                    else
                    {
                        CallMethodResultCollection callMethodResultCollection = null;
                        _opcuaClient.CallMethod(parentMethodNodeId, methodNodeId, inputArguments, ref callMethodResultCollection);

                        // Unlike the other calls, Connect also requires exactly one call result
                        // and a good call status code before reading its output.
                        if (callMethodResultCollection == null || callMethodResultCollection.Count != 1)
                        {
                            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): ERROR - invalid results from Connect call", "FDI Method", TraceEventType.Error));
                        }
                        else if (!StatusCode.IsGood(callMethodResultCollection[0].StatusCode) || callMethodResultCollection[0].OutputArguments == null || callMethodResultCollection[0].OutputArguments.Count != 1)
                        {
                            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): ERROR - invalid OutputArguments", "FDI Method", TraceEventType.Error));
                        }
                        else
                        {
                            Variant serviceErrorVariant = callMethodResultCollection[0].OutputArguments[0];
                            int serviceError;

                            if (serviceErrorVariant.Value == null)
                            {
                                _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): ERROR - invalid ServiceError (null)", "FDI Method", TraceEventType.Error));
                            }
                            else if (!int.TryParse(serviceErrorVariant.Value.ToString(), out serviceError))
                            {
                                _logger?.Log(new BridgeLogEntry($"GenericFdiCommServer::Connect(): ERROR - unable to parse ServiceError {serviceErrorVariant.Value.ToString()} to integer type", "FDI Method", TraceEventType.Error));
                            }
                            else
                            {
                                ConnectServiceErrorCode connectErrorCode = (ConnectServiceErrorCode)serviceError;
                                if (connectErrorCode == ConnectServiceErrorCode.Good)
                                {
                                    returnStatus = new Status(serviceError, Velledex.CCS.Common.Status.StatusType.Error, true);
                                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): connected to device", "FDI Method", TraceEventType.Information));
                                }
                                else if (serviceError >= -7 && serviceError <= -1)
                                {
                                    // Only ServiceErrors from -7 to -1 replace the preset with a
                                    // failed status carrying that code. For example, -3 returns
                                    // Status(-3, Error, false). A value such as 5, neither Good
                                    // nor in that range, leaves the FailedCancelled preset and
                                    // writes no log entry.
                                    returnStatus = new Status(serviceError, Velledex.CCS.Common.Status.StatusType.Error, false);
                                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): ERROR - failed connect call with Service Error " + serviceError, "FDI Method", TraceEventType.Error));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::Connect: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                // Exceptions are reported as CallFailed; BeginTransfer therefore sees them as a
                // thrown StatusException, not as an unsuccessful status.
                returnStatus = new Status(ConnectServiceErrorCode.CallFailed, Velledex.CCS.Common.Status.StatusType.Error, false);
                throw new StatusException(returnStatus, e.Message, e.InnerException);
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Connect(): (-)", "FDI Method", TraceEventType.Information));
            return returnStatus;
        }

        /// <summary>
        /// Calls the server's Disconnect method with the relation id as the only input and returns
        /// its ServiceError as a Status. It does not remove the relation from _modbusDeviceInfo, so
        /// BeginTransfer does not call Connect for that relation again until Shutdown empties the
        /// dictionary.
        /// </summary>
        public Status Disconnect(byte[] commRelId, ExpandedNodeId channel)
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Disconnect(): (+)", "FDI Method", TraceEventType.Information));
            Status returnStatus = new Status(DisconnectServiceErrorCode.InvalidCommRelId, Velledex.CCS.Common.Status.StatusType.Error, false);

            // An empty id and a disconnected session both return the InvalidCommRelId preset; the
            // first is logged as an error, the second as a warning.
            if (commRelId.Length == 0)
            {
                _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Disconnect(): (-) ERROR - wrong input parameter", "FDI Method", TraceEventType.Error));
                return returnStatus;
            }

            lock (_objLockConfiguration)
            {
                Opc.Ua.Client.Session session = GetSession();
                if (session == null || !session.Connected)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Disconnect(): (-) Warning - Session is disconnected.", "FDI Method", TraceEventType.Warning));
                    return returnStatus;
                }
            }

            try
            {
                NodeId methodNodeId;
                NodeId parentMethodNodeId;

                if (!GetMethodNParentFromRefDescList("Disconnect", channel, out methodNodeId, out parentMethodNodeId) || methodNodeId == NodeId.Null || parentMethodNodeId == NodeId.Null)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Disconnect(): ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                    // A missing method is reported as NoExistingComm, the same code used for
                    // exceptions below.
                    returnStatus = new Status(DisconnectServiceErrorCode.NoExistingComm, Velledex.CCS.Common.Status.StatusType.Error, false);
                }
                else
                {
                    VariantCollection inputArguments = new VariantCollection();
                    inputArguments.Add(commRelId);

                    CallMethodResultCollection callMethodResultCollection = null;
                    _opcuaClient.CallMethod(parentMethodNodeId, methodNodeId, inputArguments, ref callMethodResultCollection);

                    // As in ResetScan, malformed output keeps the preset without a log entry.
                    if (callMethodResultCollection != null && callMethodResultCollection[0].OutputArguments != null && callMethodResultCollection[0].OutputArguments.Count == 1)
                    {
                        Variant serviceErrorVariant = callMethodResultCollection[0].OutputArguments[0];

                        int serviceError;
                        if (serviceErrorVariant.Value != null && int.TryParse(serviceErrorVariant.Value.ToString(), out serviceError))
                            returnStatus = new Status(serviceError, Velledex.CCS.Common.Status.StatusType.Error, StatusCode.IsGood(callMethodResultCollection[0].StatusCode));
                    }
                }
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::Disconnect: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                returnStatus = new Status(DisconnectServiceErrorCode.NoExistingComm, Velledex.CCS.Common.Status.StatusType.Error, false);
                throw new StatusException(returnStatus, e.Message, e.InnerException);
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Disconnect(): (-)", "FDI Method", TraceEventType.Information));
            return returnStatus;
        }
        /// <summary>
        /// Walk through all session references for the specified variable name and parent, return the method node and parent node.
        /// </summary>
        /// <param name="variableName">Display name of variable</param>
        /// <param name="methodSetNodeId">Node Id of MethodSet object.  Ignored if null </param>
        /// <param name="methodNodeId">Referenced method to be returned</param>
        /// <param name="methodParentNodeId">Parent MethodSet object holding the method indicated by methodNodeId</param>
        /// <returns>true if both the method ID and its parent ID were found</returns>
        private bool GetMethodNParentFromRefDescList(string variableName, Opc.Ua.ExpandedNodeId methodSetNodeId, out NodeId methodNodeId, out NodeId methodParentNodeId)
        {
            // Callers treat both a false result and a null node id as not found. The list must
            // have been filled by ConnectOpcuaServer or Initialize before this runs.
            bool found = false;
            _logger?.Log(new BridgeLogEntry(variableName, "GenericFdiCommServer::GetMethodNParentFromRefDescList(): (+)", "FDI Method", TraceEventType.Information));
            methodNodeId = NodeId.Null;
            methodParentNodeId = NodeId.Null;

            lock (_objLockScan)
            {
                int serverNReferencesIndex;
                if (methodSetNodeId is null)
                {
                    // Without a channel, the first reference anywhere in the list whose display
                    // name equals the name is taken.
                    serverNReferencesIndex = _serverNodeRefDescList.FindIndex(r => r.DisplayName == (LocalizedText)variableName);
                }
                else
                {
                    // With a channel, the search first finds the channel's own reference and then
                    // looks for the name from that position onward, so a same-named method listed
                    // before the channel is skipped.
                    int methodSetIdIndex = _serverNodeRefDescList.FindIndex(r => r.NodeId == methodSetNodeId);
                    serverNReferencesIndex = _serverNodeRefDescList.FindIndex(methodSetIdIndex, r => r.DisplayName == (LocalizedText)variableName);
                }

                //check the variableMethodList
                if (serverNReferencesIndex >= 0)
                {
                    methodNodeId = (NodeId)_serverNodeRefDescList[serverNReferencesIndex].NodeId;
                    _logger?.Log(new BridgeLogEntry(variableName, "GenericFdiCommServer::GetMethodNParentFromRefDescList(): method ID = " + methodNodeId, "FDI Method", TraceEventType.Verbose));
                    // Walks backward from the method to the nearest earlier reference that is an
                    // Object named MethodSet. For example, in the order Dev1, MethodSet, Connect,
                    // Transfer, a search for Transfer under Dev1 finds index 3, passes Connect at
                    // 2 and takes MethodSet at 1 as the parent. If no such object precedes it, the
                    // method id stays set but the result is false.
                    int parentIndex = serverNReferencesIndex - 1;
                    while (parentIndex >= 0)
                    {
                        if (_serverNodeRefDescList[parentIndex].DisplayName == (LocalizedText)"MethodSet" && _serverNodeRefDescList[parentIndex].NodeClass == NodeClass.Object)
                        {
                            //it is the correct ref
                            methodParentNodeId = (NodeId)_serverNodeRefDescList[parentIndex].NodeId;
                            _logger?.Log(new BridgeLogEntry(variableName, "GenericFdiCommServer::GetMethodNParentFromRefDescList(): method parent ID = " + methodParentNodeId, "FDI Method", TraceEventType.Verbose));
                            found = true;
                            break;
                        }
                        parentIndex--;
                    }
                }
            }

            _logger?.Log(new BridgeLogEntry(variableName, "GenericFdiCommServer::GetMethodNParentFromRefDescList(): (-)", "FDI Method", TraceEventType.Information));
            return found;
        }

        /// <summary>
        /// Copies the Variable-class references out of the cached list under _objLockScan. It
        /// returns null when no list is cached and an empty collection when the list holds no
        /// variables; ReadServerConfiguration treats the result as its set of configuration
        /// parameters.
        /// </summary>
        private ReferenceDescriptionCollection GetVariableReferenceDescriptionList()
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::GetVariableReferenceDescriptionList(): (+)", "FDI Method", TraceEventType.Verbose));
            ReferenceDescriptionCollection reducedReferenceDescriptionCollection = new ReferenceDescriptionCollection();
            lock (_objLockScan)
            {
                if (_serverNodeRefDescList == null)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::GetVariableReferenceDescriptionList(): (-) ERROR - Node reference description list not available", "FDI Method", TraceEventType.Error));
                    return null;
                }

                foreach (ReferenceDescription refDescription in _serverNodeRefDescList)
                {
                    if (refDescription.NodeClass == NodeClass.Variable)
                        reducedReferenceDescriptionCollection.Add(refDescription);
                }
            }
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::GetVariableReferenceDescriptionList(): (-)", "FDI Method", TraceEventType.Verbose));
            return reducedReferenceDescriptionCollection;
        }

        #region local methods

        /// <summary>
        /// Handler for the client wrapper's keep-alive event, attached in the constructor.
        /// </summary>
        private void Session_KeepAlive(object sender, Opc.Ua.Client.KeepAliveEventArgs e)
        {
            // Events with no arguments, or from a session other than the current one, are logged
            // and dropped, so listeners only hear about the session GetSession returns.
            if (e == null || GetSession() != sender)
            {
                _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Session_ServerConnectionStatusUpdate(): (-) ERROR - Current Session doesn't match the sender", "FDI Method", TraceEventType.Error));
                return;
            }

            ServerState serverState;
            // A keep-alive with a bad status is reported as ServerState.Test whatever state it
            // carries; otherwise the reported state is passed on.
            if (!Opc.Ua.ServiceResult.IsGood(e.Status))
            {
                serverState = ServerState.Test;
            }
            else
            {
                serverState = e.CurrentState;
            }

            NotifyConnectionStatusUpdate((Session)sender, serverState);
        }

        /// <summary>
        /// Forwards the wrapper's completion event unchanged to MethodCallCompleted.
        /// </summary>
        private void Session_CallCompleted(object sender, CallCompletedEventArgs e)
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Session_CallCompletedUpdate(): (+)", "FDI Method", TraceEventType.Verbose));
            if (MethodCallCompleted == null)
            {
                _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Session_CallCompletedUpdate(): (-) ERROR - event MethodCallCompleted is not defined", "FDI Method", TraceEventType.Error));
                return;
            }

            try
            {
                MethodCallCompleted(sender, e);
            }
            catch (Exception ex)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::Session_CallCompletedUpdate: (-) ERROR - " + ex.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger?.Log(logEntry);

                // The handler's exception is logged and rethrown to the wrapper code that raised
                // the event, and the closing log entry is skipped.
                throw;
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::Session_CallCompletedUpdate(): (-)", "FDI Method", TraceEventType.Verbose));
        }

        /// <summary>
        ///     Raises the ConnectionStatusUpdate notification.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="serverState"></param>
        private void NotifyConnectionStatusUpdate(Session session, ServerState serverState)
        {
            // Null-conditional invoke, so with no subscribers the update is dropped without error.
            ConnectionStatusUpdate?.Invoke(session, serverState);
        }

        #endregion

        /// <summary>
        /// Builds a ModbusConfiguration from every Variable reference in the cached list. It
        /// returns null unless the number of variables equals ModbusConfiguration.NumOfParams and
        /// the read returns two values per variable. Each variable is read twice, once for its
        /// NodeId attribute and once for its Value, so the results come back in pairs that can be
        /// matched to references by node id. Values are assigned by display name: a name with no
        /// case is skipped, and a value of another type is stored as null.
        /// </summary>
        private ModbusConfiguration ReadServerConfiguration()
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::ReadServerConfiguration(): (+)", "FDI Method", TraceEventType.Verbose));

            ReferenceDescriptionCollection references = GetVariableReferenceDescriptionList();
            if (references == null)
                return null;

            // A server exposing more or fewer variables than NumOfParams yields no configuration
            // at all.
            if (references.Count != ModbusConfiguration.NumOfParams)
                return null;

            // initialise list for 2 attributes * number of fields
            ReadValueIdCollection nodesToRead = new ReadValueIdCollection();
            // The current session's namespace table converts each expanded node id for the read,
            // so a session must exist when this runs.
            NamespaceTable namespaceUris = GetSession().NamespaceUris;

            foreach (ReferenceDescription reference in references)
            {
                // node id
                nodesToRead.Add(new ReadValueId
                {
                    NodeId = ExpandedNodeId.ToNodeId(reference.NodeId, namespaceUris),
                    AttributeId = Attributes.NodeId
                });
                // value
                nodesToRead.Add(new ReadValueId
                {
                    NodeId = ExpandedNodeId.ToNodeId(reference.NodeId, namespaceUris),
                    AttributeId = Attributes.Value
                });
            }
            // A single read request covers every node id and value pair.
            DataValueCollection values = _opcuaClient.ReadValues(nodesToRead);

            // With n variables the read has 2n entries; for example, 4 variables give 8. Any other
            // count returned gives null.
            if (values == null || values.Count != references.Count * 2)
                return null;

            ModbusConfiguration configData = new ModbusConfiguration();

            for (int index = 0; index < references.Count; index++)
            {
                // Pairs are located by the NodeId read at even positions rather than by assuming
                // they follow reference order.
                for (int valueIndex = 0; valueIndex < values.Count; valueIndex += 2)
                {
                    NodeId valueNodeId = values[valueIndex].Value as NodeId;
                    if (valueNodeId != references[index].NodeId)
                        continue;

                    // The value at the odd position right after the matched node id belongs to
                    // that reference.
                    object value = values[valueIndex + 1].WrappedValue.Value;
                    // Matching is on the exact display-name text, so a name spelled differently on
                    // the server leaves its field unset.
                    switch (references[index].DisplayName.Text)
                    {
                        case "ModbusAddress":
                            configData.TcpModbusAddress = value as byte[];
                            break;
                        case "ModbusTcpToRtuConverter":
                            configData.TcpToRtuConverter = value as bool[];
                            break;
                        case "TcpServerPort":
                            configData.TcpServerPort = value as int[];
                            break;
                        case "TcpInterRequestDelay":
                            configData.TcpInterRequestDelay = value as int[];
                            break;
                        case "TcpRequestTimeout":
                            configData.TcpRequestTimeout = value as int[];
                            break;
                        case "TcpRetry":
                            configData.TcpRetry = value as int[];
                            break;
                        case "TcpConnectTimeout":
                            configData.TcpConnectTimeout = value as int[];
                            break;
                        case "TcpIPAddress":
                            configData.TcpIpAddress = value as string[];
                            break;
                        case "TcpActivateChannels":
                            configData.TcpActivateChannels = value as bool[];
                            break;
                        case "RtuComPort":
                            configData.RtuComPort = value as byte[];
                            break;
                        case "RtuRequestTimeout":
                            configData.RtuRequestTimeout = value as int[];
                            break;
                        case "RtuRetry":
                            configData.RtuRetry = value as int[];
                            break;
                        case "RtuConnectTimeout":
                            configData.RtuConnectTimeout = value as int[];
                            break;
                        case "RtuBaudRate":
                            configData.RtuBaudRate = value as int[];
                            break;
                        case "RtuParity":
                            configData.RtuParity = value as byte[];
                            break;
                        case "RtuStopBits":
                            configData.RtuStopBits = value as byte[];
                            break;
                        case "RtuActivateChannels":
                            configData.RtuActivateChannels = value as bool[];
                            break;
                        case "RtuScanRangeStarts":
                            configData.RtuScanRangeStarts = value as byte[];
                            break;
                        case "RtuScanRangeEnds":
                            configData.RtuScanRangeEnds = value as byte[];
                            break;
                        default:
                            break;
                    }
                    // Ends the pair search at the first matching node id, whether or not its name
                    // had a case.
                    break;
                }
            }
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::ReadServerConfiguration(): (-)", "FDI Method", TraceEventType.Verbose));

            return configData;
        }

        /// <summary>
        /// Connects the relation on first use, then starts the server's Transfer method without
        /// waiting for its result. The commRelId is UTF-8 text of the form address:deviceKey, and
        /// the device key selects the channel node from ServerCommunicationDevices. Every failure
        /// leaves as a StatusException.
        /// </summary>
        public async Task BeginTransfer(byte[] commRelId, string header, byte[] requestData, EddDataTypeInfo[] requestDataTypes, EddDataTypeInfo[] responseDataTypes, object callIdentifier)
        {
            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::BeginTransfer(): (+)", "FDI Method", TraceEventType.Information));

            if (_opcuaClient == null)
            {
                _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::BeginTransfer(): (-) ERROR - Comm Server is not created", "FDI Method", TraceEventType.Error));
                throw new StatusException(new Status(Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus.BadCommunicationManagerUnavailable, Velledex.CCS.Common.Status.StatusType.Error, false), "Comm Server is not created");
            }

            ExpandedNodeId channel;
            try
            {
                string commRelIdText = Encoding.UTF8.GetString(commRelId);
                // For example, the text 12:devA splits into address 12 and device key devA. Text
                // without a colon is rejected, and anything after a second colon is ignored.
                string[] commRelIdParts = commRelIdText.Split(':');
                if (commRelIdParts.Length <= 1)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::BeginTransfer(): (-) ERROR - Parsing error of communication relation ID", "FDI Method", TraceEventType.Error));
                    throw new StatusException(new Status(Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus.BadCommunicationManagerUnavailable, Velledex.CCS.Common.Status.StatusType.Error, false), "Parsing error of communication relation ID");
                }

                byte[] address = new UTF8Encoding().GetBytes(commRelIdParts[0]);
                string deviceKey = commRelIdParts[1];
                // An unknown device key throws from the dictionary indexer; the general handler
                // below reports it as CancelledbyCaller.
                channel = new ExpandedNodeId(GetServerCommunicationDevices()[deviceKey]);

                lock (_lockConnect)
                {
                    // Keyed by the whole relation text, so the same device under another address
                    // counts as a separate relation.
                    if (!_modbusDeviceInfo.ContainsKey(commRelIdText))
                    {
                        // A failed connect is thrown as WrongModeForRequest. Because it is thrown
                        // inside the try, the StatusException handler below logs it again and
                        // rethrows it.
                        if (!Connect(commRelId, address, channel).IsSuccessful)
                        {
                            string message = "Device " + commRelIdText + " can't be connected.";
                            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::BeginTransfer(): (-) ERROR - " + message, "FDI Method", TraceEventType.Error));
                            throw new StatusException(new Status(TransferServiceErrorCode.WrongModeForRequest, Velledex.CCS.Common.Status.StatusType.Error, false), message, null);
                        }

                        // Added only after a successful Connect, so a failed attempt is retried on
                        // the next transfer.
                        _modbusDeviceInfo.Add(commRelIdText, new ModbusDeviceInformation());
                    }
                }
            }
            catch (StatusException e)
            {
                // StatusExceptions raised above keep their own status; the next handler wraps any
                // other exception.
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::BeginTransfer: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("StatusException", e);
                _logger?.Log(logEntry);

                throw;
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::BeginTransfer: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);

                throw new StatusException(new Status(TransferServiceErrorCode.CancelledbyCaller, Velledex.CCS.Common.Status.StatusType.Error, false), e.Message, e);
            }

            try
            {
                NodeId methodNodeId;
                NodeId parentMethodNodeId;

                // Transfer is looked up under the channel resolved above; a missing method is
                // thrown as InvalidSendDataContent.
                if (!GetMethodNParentFromRefDescList("Transfer", channel, out methodNodeId, out parentMethodNodeId) || methodNodeId == NodeId.Null || parentMethodNodeId == NodeId.Null)
                {
                    _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::BeginTransfer(): (-) ERROR - method ID not found", "FDI Method", TraceEventType.Error));
                    throw new StatusException(new Status(TransferServiceErrorCode.InvalidSendDataContent, Velledex.CCS.Common.Status.StatusType.Error, false), "Transfer method ID not found");
                }

                // Empty type lists produce zero-length ExtensionObject arrays, so the server
                // always receives all five input arguments.
                ExtensionObject[] requestDataTypeObjects = new ExtensionObject[0];
                ExtensionObject[] responseDataTypeObjects = new ExtensionObject[0];

                if (requestDataTypes.Length != 0)
                {
                    // Each EddDataTypeInfo is sent as its byte form inside an ExtensionObject, in
                    // the order given.
                    requestDataTypeObjects = new ExtensionObject[requestDataTypes.Length];
                    for (var x = 0; x < requestDataTypes.Length; x++)
                        requestDataTypeObjects[x] = new ExtensionObject(MethodSetNodeId, requestDataTypes[x].GetBytes());
                }

                if (responseDataTypes.Length != 0)
                {
                    responseDataTypeObjects = new ExtensionObject[responseDataTypes.Length];
                    for (var x = 0; x < responseDataTypes.Length; x++)
                        responseDataTypeObjects[x] = new ExtensionObject(MethodSetNodeId, responseDataTypes[x].GetBytes());
                }

                // call method async
                VariantCollection inputArguments = new VariantCollection
                {
                    new Variant(commRelId),
                    new Variant(header),
                    new Variant(requestData),
                    new Variant(requestDataTypeObjects),
                    new Variant(responseDataTypeObjects)
                };
                // Task.Run moves the wrapper's begin call off the caller's thread, and
                // ConfigureAwait(false) lets the continuation run without the captured context.
                // Only the start of the call is awaited, and callIdentifier is passed along to
                // BeginCallMethod; this method never reads a result.
                await Task.Run(() => _opcuaClient.BeginCallMethod(parentMethodNodeId, methodNodeId, inputArguments, callIdentifier)).ConfigureAwait(false);
            }
            catch (StatusException e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::BeginTransfer: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("StatusException", e);
                _logger?.Log(logEntry);

                throw;
            }
            catch (Exception e)
            {
                LogEntry logEntry = new BridgeLogEntry("GenericFdiCommServer::BeginTransfer: (-) ERROR - " + e.Message, "FDI Method", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);
                // Other exceptions while building or starting the call are reported as
                // FailedUnknownServiceId.
                throw new StatusException(new Status(TransferServiceErrorCode.FailedUnknownServiceId, Velledex.CCS.Common.Status.StatusType.Error, false), e.Message, e.InnerException);
            }

            _logger?.Log(new BridgeLogEntry("GenericFdiCommServer::BeginTransfer(): (-)", "FDI Method", TraceEventType.Information));
        }

        /// <summary>
        /// Returns the configuration cached by the last connect or zero-ServiceError initialize, or
        /// null when none could be read.
        /// </summary>
        public ModbusConfiguration GetModbusConfiguration()
        {
            return CommServerConfiguration;
        }
        #endregion
        #endregion
    }
}

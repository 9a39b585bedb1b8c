/*
 * Connects to an FDI communication server over OPC UA through a client wrapper, browses its node
 * tree, and exposes connection state, method-completion events, the device table and a display
 * name for the server. The constructor builds the wrapper, initializes it with the certificate
 * directory and the auto-accept flag, and subscribes to its connection-status and call-completed
 * events. ConnectOpcuaServer must succeed before the name lookup can find anything, because it
 * stores the browsed node list and the device type that GetFdiCommServerName reads. The logger may
 * be null, so every log call goes through the null-conditional operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.Properties;
using Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

using Opc.Ua;
using Opc.Ua.Client;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
    /// <summary>
    /// Implementation of generic FDI comm server
    /// </summary>
    public partial class GenericFdiCommServer : IGenericFdiCommServer
    {
        #region Fields
        private readonly ILogger _logger;
        private readonly IOpcuaClientWrapper _opcuaClientWrapper;
        /// <summary>
        /// Protocol handlers are kept by string key in a single per-instance dictionary.
        /// </summary>
        private readonly Dictionary<string, IProtocolHandler> _protocolHandlers = new Dictionary<string, IProtocolHandler>();
        /// <summary>
        /// Each piece of shared state has its own lock object, so holding one lock does not block
        /// work guarded by another; Connected takes the connection lock and ConnectOpcuaServer
        /// takes the wrapper lock when it publishes the node list.
        /// </summary>
        private readonly object _serverAllNodesLockTarget = new object();
        private readonly object _serverCommunicationDevicesLockTarget = new object();
        private readonly object _opcuaClientWrapperLockTarget = new object();
        private readonly object _untrustedServerCertificateLockTarget = new object();
        private readonly object _connectionLockTarget = new object();

        private List<ReferenceDescription> _serverNodeRefDescriptions;
        private CommServerDeviceType _commServerDeviceType;
        private Dictionary<string, ExpandedNodeId> _serverCommunicationDevices;
        private CancellationTokenSource _cancellationTokenSource = null;

        private readonly IDevicesCommSettings _deviceCommSettings;
        private readonly GenericHsiConfiguration _configuration;
        /// <summary>
        /// Backing delegates for the two events below; the custom add and remove accessors replace
        /// them atomically instead of using the compiler's default field-like events.
        /// </summary>
        private EventHandler<ServerState> _connectionStatusUpdate;
        private EventHandler<MethodCompletionEventArgs> _methodCallCompleted;

        /// <summary>
        /// This property and the two after it only pass the value through to their backing fields,
        /// with no locking of their own.
        /// </summary>
        private List<ReferenceDescription> _serverNodeRefDescList
        {
            get
            {
                return _serverNodeRefDescriptions;
            }
            set
            {
                _serverNodeRefDescriptions = value;
            }
        }

        private CommServerDeviceType CommServerDeviceType
        {
            get
            {
                return _commServerDeviceType;
            }
            set
            {
                _commServerDeviceType = value;
            }
        }

        private Dictionary<string, ExpandedNodeId> ServerCommunicationDevices
        {
            get
            {
                return _serverCommunicationDevices;
            }
            set
            {
                _serverCommunicationDevices = value;
            }
        }
        #endregion

        public GenericFdiCommServer(
            ILogger logger,
            IHsiConfiguration configuration,
            IDevicesCommSettings settings)
        {
            // The incoming interface configuration is wrapped first, because the certificate
            // directory and the auto-accept flag read a few lines down come from this wrapped
            // copy.
            _configuration = new GenericHsiConfiguration(configuration);
            _logger = logger;
            _deviceCommSettings = settings;
            _logger?.Log(new CommServerLogEntry("GenericFdiCommServer(): (+)", "FDI Method", System.Diagnostics.TraceEventType.Information));

            _opcuaClientWrapper = new OpcuaClientWrapper(_logger);
            // The wrapper is initialized before the event handlers are attached, so it is fully
            // set up with its certificate settings by the time any status or call-completed
            // notification can reach this class.
            _opcuaClientWrapper.Initialize(_configuration.CertificateDir, _configuration.AutoAcceptUntrustedCert);
            _opcuaClientWrapper.ConnectionStatusUpdate += Session_ServerConnectionStatusUpdate;
            _opcuaClientWrapper.CallCompleted += Session_CallCompletedUpdate;

            _logger?.Log(new CommServerLogEntry("GenericFdiCommServer(): (-)", "FDI Method", System.Diagnostics.TraceEventType.Information));
        }

        #region IGenericFdiCommServer

        /// <summary>
        /// Notify KeepAlive events to listeners
        /// </summary>
        public event EventHandler<ServerState> ConnectionStatusUpdate
        {
            add
            {
                EventHandler<ServerState> oldEventHandler;
                EventHandler<ServerState> currEventHandler;

                // This is a lock-free subscribe: it reads the current delegate, builds the
                // combined one, and swaps it in only if no other thread changed the field in the
                // meantime; if one did, the loop retries, so two concurrent subscribers never
                // overwrite each other.
                do
                {
                    oldEventHandler = _connectionStatusUpdate;
                    currEventHandler = (EventHandler<ServerState>)Delegate.Combine(oldEventHandler, value);
                }
                while (Interlocked.CompareExchange(ref _connectionStatusUpdate, currEventHandler, oldEventHandler) != oldEventHandler);
            }
            remove
            {
                EventHandler<ServerState> oldEventHandler;
                EventHandler<ServerState> currEventHandler;

                // This is the same compare-and-swap retry as in add; Delegate.Remove returns the
                // list unchanged when the handler was never subscribed, so removing an unknown
                // handler is harmless.
                do
                {
                    oldEventHandler = _connectionStatusUpdate;
                    currEventHandler = (EventHandler<ServerState>)Delegate.Remove(oldEventHandler, value);
                }
                while (Interlocked.CompareExchange(ref _connectionStatusUpdate, currEventHandler, oldEventHandler) != oldEventHandler);
            }
        }

        /// <summary>
        /// Notify MethodCallCompleted events to listeners
        /// </summary>
        public event EventHandler<MethodCompletionEventArgs> MethodCallCompleted
        {
            add
            {
                EventHandler<MethodCompletionEventArgs> oldEventHandler;
                EventHandler<MethodCompletionEventArgs> currEventHandler;

                do
                {
                    oldEventHandler = _methodCallCompleted;
                    currEventHandler = (EventHandler<MethodCompletionEventArgs>)Delegate.Combine(oldEventHandler, value);
                }
                while (Interlocked.CompareExchange(ref _methodCallCompleted, currEventHandler, oldEventHandler) != oldEventHandler);
            }
            remove
            {
                EventHandler<MethodCompletionEventArgs> oldEventHandler;
                EventHandler<MethodCompletionEventArgs> currEventHandler;

                do
                {
                    oldEventHandler = _methodCallCompleted;
                    currEventHandler = (EventHandler<MethodCompletionEventArgs>)Delegate.Remove(oldEventHandler, value);
                }
                while (Interlocked.CompareExchange(ref _methodCallCompleted, currEventHandler, oldEventHandler) != oldEventHandler);
            }
        }

        /// <summary>
        /// verify OPCUA server status
        /// </summary>
        /// <returns>true when connection is there </returns>
        public bool Connected()
        {
            // The method returns false rather than throwing when no wrapper exists; otherwise it
            // passes on the wrapper's own connection check under the connection lock.
            lock (_connectionLockTarget)
                return _opcuaClientWrapper != null && _opcuaClientWrapper.Connected();
        }

        /// <summary>
        ///  Get server device table
        /// </summary>
        /// <returns>Dcitionary of communication devices</returns>
        public Dictionary<string, ExpandedNodeId> GetServerCommunicationDevices()
        {
            // The count is logged, and the caller receives the same dictionary instance this class
            // holds, not a copy, so changes the caller makes are visible here.
            _logger?.Log(new CommServerLogEntry("GetServerCommunicationDevices ServerCommunicationDevices Count: " + ServerCommunicationDevices.Count, "ServerCommunicationDevices", System.Diagnostics.TraceEventType.Information));
            return ServerCommunicationDevices;
        }

        /// <summary>
        /// Get CommServer name
        /// </summary>
        /// <returns>Return name of server</returns>
        public string GetFdiCommServerName()
        {
            string serverName = null;

            // The model of the device type read at connect time takes priority; the node scan
            // below runs only when there is no device type or its model is null or empty.
            var commServerDeviceType = this.CommServerDeviceType;
            if (commServerDeviceType != null)
                serverName = commServerDeviceType.Model;

            if (!string.IsNullOrEmpty(serverName))
                return serverName;

            // The method takes the first browsed node whose type-definition browse name contains
            // "CommunicationServerType" and uses that node's own browse name; nodes whose type
            // name cannot be read come back as null and are skipped.
            foreach (var refDesc in _serverNodeRefDescList)
            {
                var typeDefinitionName = _opcuaClientWrapper?.ReadNodeBrowseName(refDesc.TypeDefinition);
                if (typeDefinitionName == null)
                    continue;

                if (typeDefinitionName.Contains("CommunicationServerType"))
                {
                    serverName = refDesc.BrowseName.Name;
                    break;
                }
            }

            // When neither source yields a name, the method falls back to the resource string, so
            // callers never receive null or empty.
            if (string.IsNullOrEmpty(serverName))
                return Resources.GenericFdiCommServerName;

            return serverName;
        }

        public Task<string> GetUntrustedOpcUaServerCertificateAsync()
        {
            return _opcuaClientWrapper.GetUntrustedOpcUaServerCertificateAsync();
        }
        #endregion IGenericFdiCommServer

        #region ICommServerOperations

        /// <summary>
        /// Connect Commserver to OPCUA server
        /// </summary>
        /// <param name="commServerIpAddress">commServerIpAddress ip</param>
        /// <param name="portNumber">portNumber</param>
        /// <returns>boolean</returns>
        public bool ConnectOpcuaServer(string commServerIpAddress, uint portNumber)
        {
            string endpointUrl = null;
            _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::ConnectOpcuaServer(): (+)", "FDI Method", System.Diagnostics.TraceEventType.Information));

            if (_opcuaClientWrapper == null)
            {
                _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::ConnectOpcuaServer(): (-) ERROR - OPC-UA wrapper instance is not ready", "FDI Method", System.Diagnostics.TraceEventType.Error));
                return false;
            }

            endpointUrl = string.Format("opc.tcp://{0}:{1}/FDICommunicationServer", commServerIpAddress, portNumber);

            if (!IsValidUrl(endpointUrl))
            {
                _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::ConnectOpcuaServer(): (-) ERROR - Invalid URL " + endpointUrl, "FDI Method", System.Diagnostics.TraceEventType.Error));
                return false;
            }

            // This blocks the calling thread until the asynchronous connect finishes, and
            // GetAwaiter().GetResult() rethrows the original exception instead of an
            // AggregateException.
            _opcuaClientWrapper.CreateOpcuaClientConnectServerAsync(endpointUrl).GetAwaiter().GetResult();

            // A failed connection returns false before any browsing, so the node list and the
            // device type keep their earlier values.
            if (!_opcuaClientWrapper.Connected())
                return false;

            //Browse all nodes on server side
            var serverNodeRefDescList = (List<ReferenceDescription>)_opcuaClientWrapper.OpcuaServerAllNodeBrowse();

            // The browse runs outside the lock; only the reference swap is done under it, so
            // readers see either the old list or the new one, never a partly built list.
            lock (_opcuaClientWrapperLockTarget)
            {
                _serverNodeRefDescList = serverNodeRefDescList;
            }

            // The device type is read after the node list is stored, and GetFdiCommServerName
            // prefers its model over the node scan.
            CommServerDeviceType = ReadCommServerDeviceType();

            _logger?.Log(new CommServerLogEntry("GenericFdiCommServer::ConnectOpcuaServer(): (-)", "FDI Method", System.Diagnostics.TraceEventType.Information));
            return true;
        }

        /// <summary>
        /// Returns true if the specified string is a valid URL
        /// </summary>
        /// <param name="url">input string</param>
        /// <returns></returns>
        private static bool IsValidUrl(string url)
        {
            // Null, empty and whitespace-only input is rejected here before the URI parser sees
            // it.
            if (string.IsNullOrWhiteSpace(url))
                return false;
            Uri uri;
            // The string must parse as an absolute URI and its scheme must be opc.tcp, compared
            // without regard to case.
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Scheme.Equals("opc.tcp", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Browses all nodes of the OPC-UA server
        /// </summary>
        private async Task<(bool CommSettingsMetadataStatus, List<ReferenceDescription> ServerNodeRefDescList)> GetOpcuaServerInformationAsync()
        {   
            //Browse all nodes on server side
            var serverNodeRefDescList = (List<ReferenceDescription>)_opcuaClientWrapper.OpcuaServerAllNodeBrowse();
       
            // The method contains no await, so it runs synchronously and always reports a metadata
            // status of true together with whatever list the browse returned.
            return (true, serverNodeRefDescList);
        }
        #endregion ICommServerOperations
    }
}

/*
 * Wraps a generic FDI communication server that the constructor creates and whose two events it
 * subscribes to, so that the server's status changes and completed method calls reach this bridge.
 * Each connection-status update is stored in serverState. The first move into Shutdown or Test
 * from any other state starts asynchronous disconnect handling without waiting for it. Each
 * completed call is matched to its pending request by transaction ID, and that entry is removed
 * from pendingRequests. A matching completion context is then executed on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Velledex.CCS.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

using Opc.Ua;
using Opc.Ua.Client;

namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    public partial class CommunicationBridge
    {
        private const string CertificateDirKey = "CommServer.CertificateDir";

        private readonly IGenericFdiCommServer commServer;
        protected readonly ILogger _logger;

        /// <summary>
        /// Starting at Unknown means the first Shutdown or Test update always counts as a new
        /// disconnect.
        /// </summary>
        private ServerState serverState = ServerState.Unknown;

        private Session session;

        protected string _clientName;
        private readonly int reconnectDelayMs = 1000;

        private readonly int maxRetryCount = 255;
        private readonly object stateLock = new object();

        private bool isSessionReady;

        private CancellationTokenSource cancellationSource = new CancellationTokenSource();
        private readonly object sessionLock = new object();

        private readonly object requestLock = new object();
        private bool isReconnecting;

        private Action<string, bool> connectionChangedHandler;
        private bool isDisposed;
        private static readonly object instanceLock = new object();
        private static uint idCounter;

        public CommunicationBridge(ILogger logger, IHsiConfiguration configuration)
        {
            // Save things for later use
            _logger = logger;
            // Default certificate directory, used when the configuration is null, has no data, or
            // lacks the CertificateDirKey entry.
            var certificateDir = @"%CommonApplicationData%\Velledex";
            if (configuration?.HsiConfigurationData != null
                && configuration.HsiConfigurationData.ContainsKey(CertificateDirKey))
            {
                certificateDir = configuration.HsiConfigurationData[CertificateDirKey].ToString();
            }

            commServer = new GenericFdiCommServer(logger, certificateDir);
            // From here on both handlers below can be raised by the server, so the logger and the
            // request table must already be set up.
            commServer.ConnectionStatusUpdate += OnConnectionStatusUpdate;
            commServer.MethodCallCompleted += OnMethodCallCompleted;
        }

        private void OnConnectionStatusUpdate(object sender, ServerState serverConnectionStatus)
        {
            switch (serverConnectionStatus)
            {
                case ServerState.Running:
                case ServerState.Failed:
                case ServerState.NoConfiguration:
                case ServerState.Suspended:
                case ServerState.CommunicationFault:
                case ServerState.Unknown:
                    serverState = serverConnectionStatus;
                    break;

                case ServerState.Shutdown:
                case ServerState.Test:
                    // serverState still holds the previous status here, because it is assigned
                    // only after this check. Running then Shutdown starts one disconnect, while
                    // Shutdown then Test starts none, since the bridge is already disconnecting.
                    if (serverState != ServerState.Shutdown && serverState != ServerState.Test)
                    {
                        HandleDisconnectAsync("Session_ServerConnectionStatusUpdate").FireAndForget();
                    }

                    if (serverConnectionStatus == ServerState.Test)
                    {
                        if (_logger != null)
                        {
                            // Test reaches the logger only as a verbose entry; the disconnect
                            // above has already been handled.
                            _logger.Log(new BridgeLogEntry($"CommunicationBridge::Session_ServerConnectionStatusUpdate(): ERROR - Server connection state is not good", "Communication Bridge", TraceEventType.Verbose));
                        }
                    }

                    serverState = serverConnectionStatus;
                    break;

                // Any status not listed above is simply recorded, with no side effects.
                default:
                    serverState = serverConnectionStatus;
                    break;
            }
        }

        /// <summary>
        /// Maps transaction IDs to outstanding requests; every access shown locks on the dictionary
        /// itself.
        /// </summary>
        private readonly Dictionary<string, GpeHsiRequest> pendingRequests = new Dictionary<string, GpeHsiRequest>();

        private void OnMethodCallCompleted(object sender, CallCompletedEventArgs eventArguments)
        {
            var context = new CallCompletedContext();
            context.Bridge = this;
            context.ResultSource = eventArguments;

            if (_logger != null)
            {
                _logger.Log(new BridgeLogEntry($"CommunicationBridge::Session_CallCompletedUpdate(): (+)", "Communication Bridge", TraceEventType.Verbose));
            }

            try
            {
                // The ID read from the event arguments must equal the key the request was stored
                // under, or the request is reported as unmatched.
                var transactionId = eventArguments.AsyncMethodReferenceID();
                context.Request = GetRequest(transactionId);
                // The entry is removed whether or not a request was found, so a repeated
                // completion for the same ID finds nothing the second time.
                lock (pendingRequests)
                {
                    pendingRequests.Remove(transactionId);
                }

                // An unmatched response is only logged; no exception is raised to the server.
                if (context.Request == null)
                {
                    if (_logger != null)
                    {
                        _logger.Log(new BridgeLogEntry($"CommunicationBridge::Session_CallCompletedUpdate(): ERROR - The response does not have a matching request with Transaction ID " + transactionId, "Communication Bridge", TraceEventType.Error));
                    }
                }
                else
                {
                    // Execute is started and not awaited, so this handler returns immediately, and
                    // exceptions thrown inside Execute never reach the catch below.
                    Task.Run(() => context.Execute()).ConfigureAwait(continueOnCapturedContext: false);

                    if (_logger != null)
                    {
                        _logger.Log(new BridgeLogEntry($"CommunicationBridge::Session_CallCompletedUpdate(): Transaction ID is " + transactionId, "Communication Bridge", TraceEventType.Verbose));
                    }
                }
            }
            catch (Exception e)
            {
                // The exception object is attached to the log entry and then rethrown to whoever
                // raised the event.
                var logEntry = new BridgeLogEntry($"CommunicationBridge::Session_CallCompletedUpdate(): (-) ERROR - " + e.Message, "Communication Bridge", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                _logger?.Log(logEntry);
                throw;
            }

            if (_logger != null)
            {
                _logger.Log(new BridgeLogEntry($"CommunicationBridge::Session_CallCompletedUpdate(): (-)", "Communication Bridge", TraceEventType.Verbose));
            }
        }
    }
}

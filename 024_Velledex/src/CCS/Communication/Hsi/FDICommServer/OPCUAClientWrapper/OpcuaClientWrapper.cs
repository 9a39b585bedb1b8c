/*
 * Wraps one OPC UA client session and the calls made through it. Initialize builds the client
 * application configuration and certificate handling, CreateOpcuaClientConnectServerAsync opens a
 * secured session and waits for a keep-alive reporting Running, and then ReadValue, Write, Call,
 * CallAsync and the browse methods use that session. Connected() gates every operation: it is true
 * only when a session exists, the session reports itself connected, and the last keep-alive state
 * was Running. Keep-alive events update the shared server state, raise ConnectionStatusUpdate and
 * start a SessionReconnectHandler on failure, whose completion swaps in the replacement session.
 * LockObject guards session replacement and the Connected() check; Initialize must run before any
 * connect, and Shutdown closes the session.
 */
#region Namespaces

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.FDICommServer.Common;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.Ua.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

#endregion

namespace Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper
{
    /// <summary>
    /// Holds at most one live session at a time in _session. Connect, reconnect completion and
    /// DisconnectSession replace it, and every public operation reads it only after Connected() has
    /// passed.
    /// </summary>
    public class OpcuaClientWrapper : IOpcuaClientWrapper
    {
        #region Constructor

        /// <summary>
        /// The logger may be null. Every log call in the class goes through ?., so a null logger
        /// only silences logging and never throws.
        /// </summary>
        public OpcuaClientWrapper(ILogger logger)
        {
            this.Logger = logger;
        }

        #endregion

        #region IOpcuaClientWrapper

        /// <summary>
        /// Raised from OnConnectionStatusUpdate only when a keep-alive reports a server state
        /// different from the stored one, with the current session as sender. Repeated keep-alives
        /// with an unchanged state raise nothing.
        /// </summary>
        public event EventHandler<KeepAliveEventArgs> ConnectionStatusUpdate;
        /// <summary>
        /// Backing delegate for CallCompleted. OnCallCompleted raises it, and only while
        /// Connected() is true.
        /// </summary>
        private EventHandler<MethodCompletionEventArgs> _callCompleted;
        public event EventHandler<MethodCompletionEventArgs> CallCompleted
        {
            add
            {
                EventHandler<MethodCompletionEventArgs> original;
                EventHandler<MethodCompletionEventArgs> comparand;
                // Lock-free subscribe: combine the handler with a snapshot of the field and
                // publish the result with CompareExchange. If another thread changed the field in
                // between, the exchange returns a different delegate and the loop retries on the
                // fresh value, so a concurrent add or remove is not lost.
                do
                {
                    original = _callCompleted;
                    comparand = (EventHandler<MethodCompletionEventArgs>)Delegate.Combine(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref _callCompleted, comparand, original));
            }

            remove
            {
                EventHandler<MethodCompletionEventArgs> original;
                EventHandler<MethodCompletionEventArgs> comparand;
                // Same compare-and-swap retry as add, using Delegate.Remove. Removing a handler
                // that was never added leaves the delegate unchanged, and the loop still ends
                // after one successful exchange.
                do
                {
                    original = _callCompleted;
                    comparand = (EventHandler<MethodCompletionEventArgs>)Delegate.Remove(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref this._callCompleted, comparand, original));
            }
        }

        /// <summary>
        /// Handed to Session.Create when a session is opened and used nowhere else here, so a
        /// change applies only from the next connect.
        /// </summary>
        public string[] PreferredLocales
        {
            get { return this._preferredLocales; }
            set { this._preferredLocales = value; }
        }

        /// <summary>
        /// Read only by CreateOpcuaClientConnectServerAsync and passed to Session.Create. Set it
        /// before connecting; a later change does not touch the open session.
        /// </summary>
        public IUserIdentity UserIdentity
        {
            get
            {
                return this._userIdentity;
            }
            set
            {
                this._userIdentity = value;
            }
        }

        /// <summary>
        /// In seconds: OnKeepAlive multiplies it by 1000 for BeginReconnect, so the default of 1
        /// becomes 1000 ms. Zero or a negative value means a failed keep-alive is only logged and
        /// no reconnect is started.
        /// </summary>
        public int ReconnectPeriod
        {
            get { return this._reconnectPeriod; }
            set { this._reconnectPeriod = value; }
        }

        #region Initialize()

        /// <summary>
        /// Must run once before CreateOpcuaClientConnectServerAsync, which reads
        /// _applicationInstance. It blocks until the application certificate check finishes, and
        /// any failure is logged and rethrown.
        /// </summary>
        public void Initialize(string certificateDir, bool acceptUntrustedCertificate)
        {
            this.Logger?.Log(new CommServerLogEntry(
                $"OpcuaClientWrapper::Initialize(): (+) OPC-UA Server accepted flag: {acceptUntrustedCertificate}.",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            // Stored before the configuration is built, because CreateSecurityConfiguration copies
            // it into AutoAcceptUntrustedCertificates. CertificateValidatorCertificateValidation
            // also reads it later for every untrusted server certificate.
            this._acceptUntrustedCertificate = acceptUntrustedCertificate;

            try
            {
                // Client-only configuration with empty discovery lists. DefaultSessionTimeout is
                // SessionTimeout, 300 * 1000 = 300000 ms. Security stores come from certificateDir
                // and transport limits from CreateTransportQuotas.
                this._applicationInstance = new ApplicationInstance
                {
                    ApplicationConfiguration = new ApplicationConfiguration()
                    {
                        ApplicationName = ApplicationName,
                        ApplicationUri = ApplicationUri,
                        ProductUri = ProductUri,
                        ApplicationType = ApplicationType.Client,
                        DisableHiResClock = true,
                        SecurityConfiguration = this.CreateSecurityConfiguration(certificateDir),
                        TransportConfigurations = new TransportConfigurationCollection(),
                        TransportQuotas = this.CreateTransportQuotas(),
                        ClientConfiguration = new ClientConfiguration
                        {
                            DefaultSessionTimeout = (int)SessionTimeout,
                            WellKnownDiscoveryUrls = new StringCollection(),
                            DiscoveryServers = new EndpointDescriptionCollection(),
                            MinSubscriptionLifetime = 10000
                        }
                    },
                    ConfigurationType = typeof(ApplicationConfiguration),
                    ApplicationType = ApplicationType.Client,
                    ApplicationName = ApplicationName
                };

                // Checks the assembled configuration for a client application. Any exception it
                // raises reaches the catch below, which logs and rethrows it.
                this._applicationInstance.ApplicationConfiguration.Validate(ApplicationType.Client);

                // The loop body runs at most once: every path either throws or breaks. .Result
                // blocks the calling thread until the asynchronous certificate check completes.
                while (true)
                {
                    if (this._applicationInstance.CheckApplicationInstanceCertificates(false).Result == false)
                    {
                        throw new Exception("Application instance certificate invalid!");
                    }
                    else if (this._applicationInstance.ApplicationConfiguration != null)
                    {
                        if (this._applicationInstance.ApplicationConfiguration.CertificateValidator != null)
                        {
                            // Routes every certificate the validator questions during later
                            // session creation to CertificateValidatorCertificateValidation. That
                            // handler decides acceptance and records the untrusted-certificate
                            // summary.
                            this._applicationInstance.ApplicationConfiguration.CertificateValidator.CertificateValidation += CertificateValidatorCertificateValidation;
                        }
                        break;
                    }

                    break;
                }
            }
            catch (Exception exception)
            {
                // The exception is attached to the log entry under the key "Exception" and
                // rethrown, so the caller sees Initialize fail.
                var logEntry =
                    new CommServerLogEntry($"OpcuaClientWrapper::Initialize(): (-) ERROR - {exception.Message}",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }

            this.Logger?.Log(new CommServerLogEntry(
                "OpcuaClientWrapper::Initialize(): (-)",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
        }

        #endregion

        #region ReadValue()

        /// <summary>
        /// Reads the NodeId and Value attributes of every given reference in one service call. It
        /// returns the raw DataValues and throws if the client is disconnected or the read fails.
        /// </summary>
        public DataValueCollection ReadValue(List<ReferenceDescription> refDescExes)
        {
            this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::ReadValue(): (+)",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            // A null list throws, but an empty list passes this check and is sent as an empty
            // read.
            if (refDescExes == null) throw new ArgumentNullException(nameof(refDescExes));

            // Checked before any request is built, so a disconnected client fails with
            // BadInvalidState without contacting the server.
            if (!this.Connected())
            {
                this.Logger?.Log(new CommServerLogEntry(
                    "OpcuaClientWrapper::ReadValue(): (-) ERROR - Cannot Read while in Session Disconnected state",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                throw new ServiceResultException(StatusCodes.BadInvalidState, "Cannot Read while in Session Disconnected state");
            }

            // Two reads per reference, NodeId attribute first and then Value, so the result is
            // paired by position. For three references, entries 0, 2 and 4 hold the node ids and
            // entries 1, 3 and 5 hold their values.
            var readValueIds = new ReadValueIdCollection();
            foreach (var refDescEx in refDescExes)
            {
                readValueIds.Add(new ReadValueId
                {
                    NodeId = ExpandedNodeId.ToNodeId(refDescEx.NodeId, this._session.NamespaceUris),
                    AttributeId = Attributes.NodeId
                });
                readValueIds.Add(new ReadValueId
                {
                    NodeId = ExpandedNodeId.ToNodeId(refDescEx.NodeId, this._session.NamespaceUris),
                    AttributeId = Attributes.Value
                });
            }

            try
            {
                // A maxAge of 0 asks the server for a current value rather than a cached one, and
                // TimestampsToReturn.Both requests both the source and the server timestamp.
                this._session.Read(null, 0, TimestampsToReturn.Both, readValueIds,
                    out DataValueCollection dataValues, out var diagnosticInfos);
                // ValidateResponse throws when the number of results differs from the number of
                // requests, so the positional pairing above holds for any collection that is
                // returned.
                ClientBase.ValidateResponse(dataValues, readValueIds);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, readValueIds);

                this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::ReadValue(): (-)",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

                // Per-attribute failures are not turned into exceptions here; each DataValue
                // carries its own StatusCode for the caller to check.
                return dataValues;
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::ReadValue(): (-) ERROR - Session Read()",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }

        }

        #endregion

        #region Write()

        /// <summary>
        /// Sends all writes in one service call and returns one status code per WriteValue, in
        /// request order. A failing node shows up as a bad code in that collection, not as an
        /// exception.
        /// </summary>
        public StatusCodeCollection Write(WriteValueCollection nodesToWrite)
        {
            this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::Write(): (+)",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            if (nodesToWrite == null) throw new ArgumentNullException(nameof(nodesToWrite));

            // A disconnected client throws BadInvalidState before anything is sent.
            if (!this.Connected())
            {
                this.Logger?.Log(new CommServerLogEntry(
                    "OpcuaClientWrapper::Write(): (-) ERROR - Cannot Write while in Session Disconnected state",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                throw new ServiceResultException(StatusCodes.BadInvalidState, "Cannot Write while in Session Disconnected state");
            }

            try
            {
                this._session.Write(null, nodesToWrite, out StatusCodeCollection resultCodes,
                    out DiagnosticInfoCollection diagnosticInfos);
                // Throws if the server answered with a different number of status codes than nodes
                // written; the exception is logged and rethrown by the catch.
                ClientBase.ValidateResponse(resultCodes, nodesToWrite);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, nodesToWrite);

                this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::Write(): (-)",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

                return resultCodes;
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::Write(): (-) ERROR - Session Write()",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }

        }


        #endregion

        #region CreateOpcuaClientConnectServerAsync()

        /// <summary>
        /// Opens a new session to url and waits for the server to report Running. It never throws:
        /// an invalid URL, a missing Initialize, a rejected certificate or a failed creation are
        /// all only logged, so callers learn the outcome from Connected().
        /// </summary>
        public async Task CreateOpcuaClientConnectServerAsync(string url)
        {
            this.Logger?.Log(new CommServerLogEntry(
                $"OpcuaClientWrapper::CreateOpcuaClientConnectServerAsync(): (+) connecting with {url}",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            // Only opc.tcp URLs are accepted. An invalid or empty URL is logged and the method
            // returns normally, leaving any existing session untouched.
            if (string.IsNullOrEmpty(url) || !url.StartsWith("opc.tcp://"))
            {
                this.Logger?.Log(new CommServerLogEntry(
                    $"OpcuaClientWrapper::CreateOpcuaClientConnectServerAsync(): (-) ERROR - input {url} is invalid",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                return;
            }

            try
            {
                // An existing session is closed first. DisconnectSession also cancels the pending
                // completion source and resets both static counters to zero.
                if (this._session != null)
                {
                    this.DisconnectSession();
                }

                // Remembered so ReconnectSessionAsync can later reconnect to the same server.
                this._serviceUrl = url;
                var applicationConfiguration = this._applicationInstance.ApplicationConfiguration;
                // Queries the server's endpoints with security requested, allowing
                // EndpointOperationTimeout, 15000 ms.
                var endpointDescription =
                    CoreClientUtils.SelectEndpoint(applicationConfiguration, url, true, EndpointOperationTimeout);
                // The selected endpoint's mode and policy are overwritten, so the session always
                // requests SignAndEncrypt with Aes256_Sha256_RsaPss, whatever the selected
                // endpoint listed.
                endpointDescription.SecurityMode = MessageSecurityMode.SignAndEncrypt;
                endpointDescription.SecurityPolicyUri = SecurityPolicies.Aes256_Sha256_RsaPss;
                var endpointConfiguration = EndpointConfiguration.Create(applicationConfiguration);
                var configuredEndpoint = new ConfiguredEndpoint(null, endpointDescription, endpointConfiguration);

                // The session is created synchronously while the lock is held. Connected() callers
                // on other threads wait until the assignment is complete.
                lock (this.LockObject)
                {
                    this._session = Session.Create(applicationConfiguration, configuredEndpoint,
                        false, false,
                        string.IsNullOrEmpty(SessionName) ? applicationConfiguration.ApplicationName : SessionName,
                        SessionTimeout, this.UserIdentity, this.PreferredLocales).GetAwaiter().GetResult();
                }

                if (this._session == null)
                {
                    this.Logger?.Log(new CommServerLogEntry(
                        $"OpcuaClientWrapper::CreateOpcuaClientConnectServerAsync(): ERROR - failed to create a OPC-UA session with URL {url}.",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                }
                else
                {
                    // One completion source per session. OnKeepAlive completes it when the server
                    // reports Running, and DisconnectSession cancels it.
                    this.ReconnectCompleteTaskCompletionSource = new TaskCompletionSource<bool>();
                    this._session.KeepAliveInterval = KeepAliveInterval;
                    // Keep-alives drive _serverState. Until the first one reports Running,
                    // Connected() stays false even though the session exists.
                    this._session.KeepAlive += this.OnKeepAlive;

                    // Any earlier reconnect handler is cancelled and disposed before a new one is
                    // made. Only the handler for this session can then start reconnects or pass
                    // the sender check in OnServerConnectionReconnectComplete.
                    this._sessionReconnectHandler?.CancelReconnect();
                    Utils.SilentDispose(this._sessionReconnectHandler);
                    // The handler receives true and 10 * 1000 = 10000, taken from the public
                    // DefaultReconnectPeriodExponentialBackOff of 10.
                    this._sessionReconnectHandler = new SessionReconnectHandler(true,
                        DefaultReconnectPeriodExponentialBackOff * 1000);
                    // Static, so every instance shares it. When this call replaced an existing
                    // session, DisconnectSession reset the count to zero, so the value logged
                    // below is 1.
                    _createSessionCount++;

                    this.Logger?.Log(new CommServerLogEntry($"OpcuaClientWrapper::CreateOpcuaClientConnectServerAsync(): waiting current Server State { this._serverState} to Running.", OpcuaClientLogEntryCategoryClass,
                        TraceEventType.Information));
                    // Waits up to 15000 ms for the first Running keep-alive. WhenAny yields
                    // whichever task finished first, and the second await then returns normally
                    // for the signal or the elapsed delay. It throws if DisconnectSession
                    // cancelled the source, and the catch logs that. A timeout is not an error:
                    // the method carries on with a session that may not yet be Running.
                    await await Task.WhenAny(this.ReconnectCompleteTaskCompletionSource.Task, Task.Delay(EndpointOperationTimeout)).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed here; the caller gets a completed task
                // either way.
                var logEntry =
                    new CommServerLogEntry($"OpcuaClientWrapper::CreateOpcuaClientConnectServerAsync(): (-) ERROR in creating Session with {url}", OpcuaClientLogEntryCategoryClass,
                        TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                return;
            }

            this.Logger?.Log(new CommServerLogEntry(
                $"OpcuaClientWrapper::CreateOpcuaClientConnectServerAsync(): (-) OPC-UA session is created with session creation count {_createSessionCount} and OPC-UA Server State {this._serverState}",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

        }

        #endregion

        #region ReconnectSession()

        /// <summary>
        /// Recreates the session through CreateOpcuaClientConnectServerAsync when it is no longer
        /// usable. It does nothing when already connected and never throws.
        /// </summary>
        public async Task ReconnectSessionAsync()
        {
            this.Logger?.Log(new CommServerLogEntry(
                $"OpcuaClientWrapper::ReconnectSessionAsync(): (+) Starts with Server State {this._serverState} and session reconnection count {_reconnectCount}",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            if (this.Connected())
            {
                this.Logger?.Log(new CommServerLogEntry(
                    "OpcuaClientWrapper::ReconnectSessionAsync(): (-) session is already connected",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
                return;
            }

            try
            {
                // A reconnect is attempted only while the last keep-alive state is Running, which
                // means the session is missing or reports itself disconnected. Any other state,
                // including Unknown before the first keep-alive, resets the count and returns.
                if (this._serverState != ServerState.Running)
                {
                    _reconnectCount = 0;
                    this.Logger?.Log(new CommServerLogEntry(
                        $"OpcuaClientWrapper::ReconnectSessionAsync(): (-) ERROR - Can't reconnect because FDI Communication Server is shutdown. OPC-UA Server State {this._serverState}",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                    return;
                }

                // Reuses the URL stored by the last connect. That call logs its own failures
                // instead of throwing, so the count below rises whether or not a session resulted;
                // the Connected() value in the log line shows which.
                await this.CreateOpcuaClientConnectServerAsync(this._serviceUrl);
                // Static and reset by DisconnectSession. When CreateOpcuaClientConnectServerAsync
                // closed an existing session, the count restarts at 0 and reads 1 after this
                // increment.
                _reconnectCount++;

                this.Logger?.Log(new CommServerLogEntry(
                    $"OpcuaClientWrapper::ReconnectSessionAsync(): (-) connected ({this.Connected()}) with Server State {this._serverState} and session reconnection count {_reconnectCount}",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
            }
            catch (Exception exception)
            {
                // When the certificate handler rejected an untrusted server certificate, its
                // summary is added to the message so that certificate can be identified in the
                // log.
                if (string.IsNullOrEmpty(_untrustedServerCertificate))
                {
                    var logEntry =
                        new CommServerLogEntry("OpcuaClientWrapper::ReconnectSessionAsync(): (-) ERROR - Failed to reconnect the session.",
                            OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", exception);
                    this.Logger?.Log(logEntry);
                }
                else
                {
                    var logEntry =
                        new CommServerLogEntry(
                            "OpcuaClientWrapper::ReconnectSessionAsync(): (-) ERROR - Failed to reconnect the session. The untrusted OPC-UA Server certificate is '"
                            + _untrustedServerCertificate + "'", OpcuaClientLogEntryCategoryClass,
                            TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", exception);
                    this.Logger?.Log(logEntry);
                }

            }
        }


        #endregion

        #region Call()

        /// <summary>
        /// Synchronous single-method call. Unlike the other operations, a disconnected client gets
        /// BadInvalidState back with results set to null rather than an exception.
        /// </summary>
        public StatusCode Call(NodeId objectToCall, NodeId methodToCall, VariantCollection inputArguments, out CallMethodResultCollection results)
        {
            StatusCode result;

            if (!this.Connected())
            {
                results = null;
                this.Logger?.Log(new CommServerLogEntry(
                    $"OpcuaClientWrapper::Call(): ERROR - Cannot Call in Session connected [{this._session?.Connected}] and OPR-UA Server State {this._serverState}",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                return result = StatusCodes.BadInvalidState;
            }

            try
            {
                var method = new CallMethodRequest
                {
                    ObjectId = objectToCall,
                    MethodId = methodToCall,
                    InputArguments = inputArguments
                };

                var methodsToCall = new CallMethodRequestCollection { method };
                // One request is sent, so results normally holds a single entry matching it.
                var responseHeader = this._session.Call(null, methodsToCall, out results, out var diagnosticInfos);

                // A bad status on that result is raised as a ServiceResultException carrying the
                // diagnostics and the response string table. A good or uncertain status is
                // returned as the method's result.
                if (results.Count > 0 && StatusCode.IsBad((results)[0].StatusCode))
                {
                    throw new ServiceResultException(new ServiceResult((results)[0].StatusCode, 0,
                        diagnosticInfos, responseHeader.StringTable));
                }

                result = (results)[0].StatusCode;
            }
            catch (SocketException socketException)
            {
                // The three catch blocks differ only in the key under which the exception is
                // attached to the log entry; each rethrows it unchanged.
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::Call(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("SocketException", socketException);
                this.Logger?.Log(logEntry);
                throw;
            }
            catch (IOException ioException)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::Call(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("IOException", ioException);
                this.Logger?.Log(logEntry);
                throw;
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::Call(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }

            return result;
        }


        #endregion

        #region CallAsync()

        /// <summary>
        /// Calls one server method and delivers its outputs only through CallCompleted, tagged with
        /// callIdentifier. The returned task carries no result and completes after the event has
        /// been raised, or faults with the logged exception.
        /// </summary>
        public async Task CallAsync(NodeId objectToCall, NodeId methodToCall, VariantCollection inputArguments, Object callIdentifier)
        {
            // A disconnected client gets a plain Exception here, not a ServiceResultException.
            if (!this.Connected())
            {
                this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::CallAsync(): ERROR - Cannot CallAsync while in Session Disconnected state", OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                throw new Exception("Cannot CallAsync while in Session Disconnected state");
            }

            try
            {
                var method = new CallMethodRequest
                {
                    ObjectId = objectToCall,
                    MethodId = methodToCall,
                    InputArguments = inputArguments
                };

                var methodsToCall = new CallMethodRequestCollection { method };

                // No cancellation token is passed, so the await lasts until the session call
                // itself completes or fails.
                var result = await this._session.CallAsync(null, methodsToCall, default).ConfigureAwait(false);
                var results = result.Results;
                var diagnosticInfos = result.DiagnosticInfos;
                // Throws when the result count differs from the single request, so the loop below
                // sees at most one result.
                ClientBase.ValidateResponse(results, methodsToCall);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, methodsToCall);

                var outputArguments = new VariantCollection();
                // Output arguments of every good result are concatenated in order. Results with a
                // bad or uncertain status contribute nothing.
                foreach (var methodResult in results)
                {
                    if (StatusCode.IsGood(methodResult.StatusCode))
                    {
                        outputArguments.AddRange(methodResult.OutputArguments);
                    }
                }

                // A call that succeeded but returned no outputs counts as a failure and is thrown,
                // so CallCompleted only ever fires with at least one output argument.
                if (outputArguments.Count == 0)
                {
                    this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::CallAsync(): ERROR - No output arguments returned from the Transfer method call", OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                    throw new ServiceResultException(StatusCodes.Bad, "No output arguments returned from the Transfer method call");
                }

                // The status is always Good at this point, and callIdentifier is passed through
                // untouched so subscribers can match the completion to their request.
                var completionEventArgs = new MethodCompletionEventArgs(outputArguments, (StatusCode)StatusCodes.Good, callIdentifier);
                // If the session dropped while the call was awaited, OnCallCompleted only logs and
                // subscribers are not notified.
                this.OnCallCompleted(this, completionEventArgs);
            }
            catch (SocketException socketException)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::CallAsync(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("SocketException", socketException);
                this.Logger?.Log(logEntry);
                throw;
            }
            catch (IOException ioException)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::CallAsync(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("IOException", ioException);
                this.Logger?.Log(logEntry);
                throw;
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::CallAsync(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }
        }

        #endregion

        #region Connected()

        /// <summary>
        /// True only when the last keep-alive state is Running, a session exists, and that session
        /// reports itself connected. All three are read under LockObject so a concurrent session
        /// swap cannot be seen halfway.
        /// </summary>
        public bool Connected()
        {
            bool result;
            lock (this.LockObject)
            {
                result = (this._serverState == ServerState.Running)
                         && (this._session != null)
                         && this._session.Connected;
            }
            return result;
        }

        #endregion

        #region Shutdown()

        /// <summary>
        /// Closes the session and its reconnect handler but keeps _applicationInstance and
        /// _serviceUrl, so a later CreateOpcuaClientConnectServerAsync can connect again without
        /// another Initialize.
        /// </summary>
        public void Shutdown()
        {
            this.Logger?.Log(new CommServerLogEntry(
                "OpcuaClientWrapper::Shutdown(): (+)",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            this.DisconnectSession();

            this.Logger?.Log(new CommServerLogEntry(
                "OpcuaClientWrapper::Shutdown(): (-)",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
        }

        #endregion

        #region OnCallCompleted()

        /// <summary>
        /// Raises CallCompleted only when there is a subscriber and the client is still connected;
        /// otherwise it logs and drops the completion.
        /// </summary>
        private void OnCallCompleted(object sender, MethodCompletionEventArgs mcea)
        {
            if (!this.Connected() || this._callCompleted == null)
            {
                this.Logger?.Log(new CommServerLogEntry(
                    "OpcuaClientWrapper::Session_CallCompleted(): (-) ERROR - FDI Comm Server is not connected",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                return;
            }

            this._callCompleted.Invoke(sender, mcea);
        }

        #endregion

        #endregion

        #region Private Members & Methods

        #region Fields
        /// <summary>
        /// Log category for every entry in this class except the certificate details.
        /// </summary>
        private const string OpcuaClientLogEntryCategoryClass = "OPC UA Client Wrapper";
        /// <summary>
        /// Category used only for the certificate details logged by the validation handler.
        /// </summary>
        private const string MethodLogEntryCategoryClass = "FDI Method";
        private const ApplicationType ApplicationType = Opc.Ua.ApplicationType.Client;
        private const string ApplicationUri = @"urn:Velledex:UANETStandard:Client";
        private const string ProductUri = "";
        private const string ApplicationName = "Velledex .NET Standard Client";
        private const string SessionName = "Velledex Generic OPC-UA Client Session";
        /// <summary>
        /// 300 * 1000 = 300000 ms, five minutes. It serves as the configured default session
        /// timeout and as the timeout requested in Session.Create.
        /// </summary>
        private static readonly UInt32 SessionTimeout = 300 * 1000;
        /// <summary>
        /// 15000 ms, used both for endpoint selection and as the longest wait for the first Running
        /// keep-alive.
        /// </summary>
        private static readonly int EndpointOperationTimeout = 15000;
        /// <summary>
        /// 5000 ms between keep-alives, applied to every newly created or swapped-in session.
        /// </summary>
        private const int KeepAliveInterval = 5000;

        private readonly ILogger Logger;

        private ApplicationInstance _applicationInstance;
        /// <summary>
        /// Starts as Unknown, so Connected() is false until a keep-alive reports Running.
        /// DisconnectSession does not reset it.
        /// </summary>
        private ServerState _serverState = ServerState.Unknown;
        private string _serviceUrl;
        /// <summary>
        /// Cleared on every certificate validation and filled only when a certificate was rejected
        /// with an untrusted error. It is read by ReconnectSessionAsync and
        /// GetUntrustedOpcUaServerCertificateAsync.
        /// </summary>
        private string _untrustedServerCertificate = string.Empty;
        private bool _acceptUntrustedCertificate;
        /// <summary>
        /// Initial ReconnectPeriod in seconds.
        /// </summary>
        private static readonly int DefaultReconnectPeriod = 1;
        /// <summary>
        /// Multiplied by 1000 when each SessionReconnectHandler is created.
        /// </summary>
        public static readonly int DefaultReconnectPeriodExponentialBackOff = 10;
        private int _reconnectPeriod = DefaultReconnectPeriod;

        /// <summary>
        /// The current session. It is written by connect, by reconnect completion and by
        /// DisconnectSession, each assignment under LockObject.
        /// </summary>
        private Session _session;
        private SessionReconnectHandler _sessionReconnectHandler;
        /// <summary>
        /// Device lookup built by OpcuaServerAllNodeBrowse, keyed as "browse name, device type". It
        /// stays null until the first full browse.
        /// </summary>
        private Dictionary<string, ExpandedNodeId> _expandedNodeId;
        /// <summary>
        /// Static, so shared by all instances; DisconnectSession resets it and it appears only in
        /// log messages.
        /// </summary>
        private static int _createSessionCount;
        /// <summary>
        /// Static like the creation count; ReconnectSessionAsync increments it and resets it when
        /// the server is not Running.
        /// </summary>
        private static int _reconnectCount;
        /// <summary>
        /// Signals the first Running keep-alive of the current session; replaced for each new
        /// session.
        /// </summary>
        private TaskCompletionSource<bool> ReconnectCompleteTaskCompletionSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Guards _session assignments and the Connected() read.
        /// </summary>
        private readonly object LockObject = new object();

        private string[] _preferredLocales;
        private IUserIdentity _userIdentity;

        #endregion

        /// <summary>
        /// Decides acceptance for a certificate the validator questions, then records a readable
        /// summary when the rejection involved an untrusted certificate. Runs during session
        /// creation, so a rejection makes that creation fail.
        /// </summary>
        private void CertificateValidatorCertificateValidation(CertificateValidator sender, CertificateValidationEventArgs e)
        {
            this.Logger?.Log(new CommServerLogEntry(
                "OpcuaClientWrapper::CertificateValidator_CertificateValidation(): (+)",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            var stringBuilder = new StringBuilder();
            stringBuilder.Append("Certificate Information");
            stringBuilder.AppendLine();
            // A certificate whose subject equals its issuer is logged as self-signed instead of
            // repeating the issuer.
            stringBuilder.AppendLine("    Issuer: " + (e.Certificate.Subject == e.Certificate.Issuer ? "Self-signed" : e.Certificate.Issuer));
            stringBuilder.AppendLine("    Thumbprint: " + e.Certificate.Thumbprint);
            stringBuilder.AppendLine("    Certificate Info: " + e.Certificate.ToString());

            this.Logger?.Log(new CommServerLogEntry($"OpcuaClientWrapper::CertificateValidator_CertificateValidation(): {stringBuilder}",
                    MethodLogEntryCategoryClass,
                    TraceEventType.Information));

            var accept = true;
            var isUntrusted = false;
            try
            {
                // Walks the whole error chain through InnerResult. An empty chain leaves accept
                // true.
                var err = e.Error;
                while (err != null)
                {
                    this.Logger?.Log(new CommServerLogEntry(
                        $"OpcuaClientWrapper::CertificateValidator_CertificateValidation(): ERROR - {err}",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error));

                    // An untrusted error keeps acceptance only when untrusted certificates are
                    // allowed; any other error rejects outright. For example, a chain of
                    // BadCertificateUntrusted alone with the flag set is accepted, while
                    // BadCertificateUntrusted followed by any other error is rejected with
                    // isUntrusted still true.
                    if (err.StatusCode == StatusCodes.BadCertificateUntrusted)
                    {
                        accept = accept && _acceptUntrustedCertificate;
                        isUntrusted = true;
                    }
                    else
                    {
                        accept = false;
                    }
                    err = err.InnerResult;
                }

                // Set even when accept is true, so AcceptAll is decided by the whole chain rather
                // than a single error.
                e.AcceptAll = accept;
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::CertificateValidator_CertificateValidation(): (-) ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                // An exception while inspecting the chain is logged and rethrown into the
                // validator.
                throw;
            }

            // Cleared before the outcome is known, so an accepted certificate or one rejected for
            // another reason leaves no summary behind.
            _untrustedServerCertificate = string.Empty;

            if (accept)
            {
                this.Logger?.Log(new CommServerLogEntry(
                    "OpcuaClientWrapper::CertificateValidator_CertificateValidation(): (-)",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

                return;
            }

            // A certificate rejected without any untrusted error gets no summary, only a log line
            // with its thumbprint.
            if (!isUntrusted)
            {
                this.Logger?.Log(new CommServerLogEntry(
                    "OpcuaClientWrapper::CertificateValidator_CertificateValidation(): (-) Invalid certificate " + e.Certificate.Thumbprint + " is not accepted",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
                return;
            }

            var issuerCN = string.Empty;
            // IndexOf returns -1 when "CN=" is absent, giving -1 + 3 = 2, so the test against 3
            // means found. For the issuer "CN=Srv, O=X", the start is 0 + 3 = 3, the comma is at
            // 6, and Substring(3, 3) yields "Srv". Without a later comma the rest of the issuer is
            // taken.
            var foundStartCN = e.Certificate.Issuer.IndexOf("CN=", StringComparison.CurrentCultureIgnoreCase) + 3;
            var foundEndCN = e.Certificate.Issuer.IndexOf(',', foundStartCN);
            if (foundStartCN >= 3)
            {
                if (foundEndCN == -1)
                {
                    issuerCN = e.Certificate.Issuer.Substring(foundStartCN, e.Certificate.Issuer.Length - foundStartCN);
                }
                else if (foundEndCN >= foundStartCN)
                {
                    issuerCN = e.Certificate.Issuer.Substring(foundStartCN, foundEndCN - foundStartCN);
                }
            }

            var org = string.Empty;
            // Same scan for "O=" in the subject, with an offset of 2: absent gives -1 + 2 = 1,
            // which fails the test against 2.
            var foundStartO = e.Certificate.Subject.IndexOf("O=", StringComparison.CurrentCultureIgnoreCase) + 2;
            var foundEndO = e.Certificate.Subject.IndexOf(',', foundStartO);
            if (foundStartO >= 2)
            {
                if (foundEndO == -1)
                {
                    org = e.Certificate.Subject.Substring(foundStartO, e.Certificate.Subject.Length - foundStartO);
                }
                else if (foundEndO >= foundStartO)
                {
                    org = e.Certificate.Subject.Substring(foundStartO, foundEndO - foundStartO);
                }
            }

            // Both validity bounds use the same sortable format joined by " - ".
            var validPeriod = e.Certificate.NotBefore.ToString("yyyy-MM-dd HH:mm:ss") + " - " +
                            e.Certificate.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
            // Summary lines are joined with "\n" and the thumbprint is appended in brackets after
            // the issuer common name.
            _untrustedServerCertificate = "Organization: " + org + ".\n" + "Valid Time: " + validPeriod + ".\nCertificate Name: " + issuerCN + " ["
                                  + e.Certificate.Thumbprint + "]";

            this.Logger?.Log(new CommServerLogEntry(
                "OpcuaClientWrapper::CertificateValidator_CertificateValidation(): (-) Untrusted certificate " + e.Certificate.Thumbprint + " is rejected",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
        }

        /// <summary>
        /// Returns the summary recorded by the most recent certificate validation, already
        /// completed; it is empty unless that validation rejected an untrusted certificate.
        /// </summary>
        public Task<string> GetUntrustedOpcUaServerCertificateAsync()
        {
            return Task.FromResult(_untrustedServerCertificate);
        }

        /// <summary>
        /// Function to setup the security configuration
        /// </summary>
        /// <returns>SecurityConfiguration</returns>
        private SecurityConfiguration CreateSecurityConfiguration(string certificateDir)
        {
            // All four stores are directory stores under certificateDir\Certificates: own,
            // trusted, issuer and rejected. The own certificate is looked up by its subject name.
            // AutoAcceptUntrustedCertificates copies the flag Initialize stored before calling
            // this method.
            var securityConfiguration = new SecurityConfiguration
            {
                ApplicationCertificate = new CertificateIdentifier
                {
                    StoreType = CertificateStoreType.Directory,
                    StorePath = certificateDir + @"\Certificates\own\",
                    SubjectName = "FdiCommServer"
                },
                TrustedPeerCertificates =
                    new CertificateTrustList
                    {
                        StoreType = CertificateStoreType.Directory,
                        StorePath = certificateDir + @"\Certificates\trusted\"
                    },
                TrustedIssuerCertificates =
                    new CertificateTrustList
                    {
                        StoreType = CertificateStoreType.Directory,
                        StorePath = certificateDir + @"\Certificates\issuer\"
                    },
                RejectedCertificateStore =
                    new CertificateTrustList
                    {
                        StoreType = CertificateStoreType.Directory,
                        StorePath = certificateDir + @"\Certificates\rejected\"
                    },
                NonceLength = 32,
                AutoAcceptUntrustedCertificates = this._acceptUntrustedCertificate,
                RejectSHA1SignedCertificates = false,
                MinimumCertificateKeySize = 1024
            };

            return securityConfiguration;
        }

        /// <summary>
        /// Function to create the quotas for a transport channel
        /// </summary>
        /// <returns>TransportQuotas</returns>
        private TransportQuotas CreateTransportQuotas()
        {
            // Times are in milliseconds and sizes in bytes: operations time out after 120000 ms,
            // two minutes. Strings are limited to 1048576 bytes (1 MiB), byte strings and messages
            // to 4194304 bytes (4 MiB), and arrays and buffers to 65535. Channels live 300000 ms
            // and security tokens 3600000 ms, one hour.
            return new TransportQuotas
            {
                OperationTimeout = 120000,
                MaxStringLength = 1048576,
                MaxByteStringLength = 4194304,
                MaxArrayLength = 65535,
                MaxMessageSize = 4194304,
                MaxBufferSize = 65535,
                ChannelLifetime = 300000,
                SecurityTokenLifetime = 3600000
            };
        }

        /// <summary>
        /// Tears down the reconnect handler and the session and resets both static counters. Errors
        /// are logged and rethrown, which CreateOpcuaClientConnectServerAsync catches and Shutdown
        /// passes on.
        /// </summary>
        private void DisconnectSession()
        {
            this.Logger?.Log(new CommServerLogEntry(
                "OpcuaClientWrapper::DisconnectSession(): (+)",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Information));

            try
            {
                // Cancelling wakes a connect that is still waiting for Running; it then throws,
                // and that method's catch logs it. TrySetCanceled does nothing if the source
                // already completed.
                this.ReconnectCompleteTaskCompletionSource.TrySetCanceled();

                // The handler is disposed first so it cannot begin a reconnect on the session
                // being closed.
                if (this._sessionReconnectHandler != null)
                {
                    this._sessionReconnectHandler.Dispose();
                    this._sessionReconnectHandler = null;
                }

                if (this._session != null)
                {
                    lock (this.LockObject)
                    {
                        // The keep-alive handler is removed before closing, so a keep-alive from
                        // the closing session cannot change _serverState.
                        this._session.KeepAlive -= this.OnKeepAlive;
                        // Close allows 10000 ms, and _session is cleared in the same lock, so
                        // Connected() turns false at once even though _serverState keeps its last
                        // value.
                        SessionObsolete.Close(this._session, 10000);
                        this._session = null;
                    }

                    this.Logger?.Log(new CommServerLogEntry(
                        $"OpcuaClientWrapper::DisconnectSession(): (-) session is disconnected with session reconnection count {_reconnectCount} and OPC-UA Server State {this._serverState}.",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
                }
                else
                {
                    this.Logger?.Log(new CommServerLogEntry(
                        $"OpcuaClientWrapper::DisconnectSession(): (-) session is already disconnected with session reconnection count {_reconnectCount} and OPC-UA Server State {this._serverState}.",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Information));
                }

                _reconnectCount = 0;
                _createSessionCount = 0;

            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::DisconnectSession(): (-) ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }
        }

        #region OpcuaServerNodeBrowse()

        /// <summary>
        /// Returns all forward hierarchical children of one node, following continuation points
        /// until the server has sent everything. Returns null when disconnected or when the first
        /// browse fails, and a partial list when a later page fails.
        /// </summary>
        private ReferenceDescriptionCollection OpcuaServerNodeBrowse(NodeId nodeToBrowse)
        {

            if (!this.Connected())
            {
                this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::OpcuaServerNodeBrowse(): ERROR - Session isn't connected", OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                return null;
            }

            // Subtypes of hierarchical references are included. Only Object, Variable, Method and
            // ObjectType nodes are returned, each with every result field.
            var browseDescription = new BrowseDescription
            {
                NodeId = nodeToBrowse,
                BrowseDirection = BrowseDirection.Forward,
                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                IncludeSubtypes = true,
                NodeClassMask = (uint)(NodeClass.Object | NodeClass.Variable | NodeClass.Method | NodeClass.ObjectType),
                ResultMask = (uint)BrowseResultMask.All
            };

            var browseDescriptionCollection = new BrowseDescriptionCollection { browseDescription };

            try
            {
                // No view is used, and a limit of 0 leaves paging to the server, which then
                // returns continuation points.
                this._session.Browse(
                    null,
                    null,
                    0u,
                    browseDescriptionCollection,
                    out var browseResultCollection,
                    out var diagnosticInfoCollection);

                // Exactly one result is expected for the single description; anything else, or a
                // bad status, yields null.
                if (browseResultCollection.Count != 1 || StatusCode.IsBad((browseResultCollection)[0].StatusCode))
                {
                    this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::OpcuaServerNodeBrowse(): ERROR - Browse() Failed", OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                    return null;
                }

                var referenceDescriptions = new ReferenceDescriptionCollection();
                foreach (var referenceDescription in (browseResultCollection)[0].References)
                {
                    referenceDescriptions.Add(referenceDescription);
                }

                // Each page's continuation point is fed back into BrowseNext until an empty or
                // null point shows the server has nothing more.
                while ((browseResultCollection)[0].ContinuationPoint != null
                       && (browseResultCollection)[0].ContinuationPoint.Length != 0)
                {
                    var byteStringCollection = new ByteStringCollection { ((browseResultCollection)[0].ContinuationPoint) };
                    this._session.BrowseNext(null, false, byteStringCollection, out browseResultCollection, out diagnosticInfoCollection);

                    if (browseResultCollection.Count != 1 || StatusCode.IsBad((browseResultCollection)[0].StatusCode))
                    {
                        this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::OpcuaServerNodeBrowse(): ERROR - BrowseNext() Failed", OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                        // References already gathered from earlier pages are returned instead of
                        // null.
                        return referenceDescriptions;
                    }

                    foreach (var referenceDescription in (browseResultCollection)[0].References)
                    {
                        referenceDescriptions.Add(referenceDescription);
                    }
                }

                return referenceDescriptions;
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::OpcuaServerNodeBrowse(): ERROR - Session Browse()",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }
        }

        #endregion

        #region ReadNodeBrowseName()

        /// <summary>
        /// Returns the browse name of a node from the session's node cache, or an empty string when
        /// the node or its name is not found. It throws for the null id and when disconnected.
        /// </summary>
        public string ReadNodeBrowseName(ExpandedNodeId expandedNodeId)
        {
            // The null id is rejected with ArgumentNullException before the connection check.
            if (expandedNodeId == ExpandedNodeId.Null) throw new ArgumentNullException(nameof(expandedNodeId));

            if (!this.Connected())
            {
                this.Logger?.Log(new CommServerLogEntry(
                    $"OpcuaClientWrapper::ReadNodeBrowseName(): ERROR - Cannot Read while in Session Disconnected and OPC-UA Server State {this._serverState}",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                throw new ServiceResultException(StatusCodes.BadInvalidState, "Cannot Read while in Session Disconnected state");
            }

            string result;
            try
            {
                // Find consults the session's node cache, which may fetch the node from the server
                // on a miss. Failures are logged and rethrown.
                var node = this._session.NodeCache.Find(expandedNodeId);
                result = node?.BrowseName?.Name ?? string.Empty;
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::ReadNodeBrowseName(): ERROR - Session Read()",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
                throw;
            }
            return result;
        }

        #endregion

        #region ServerCommunicationDeviceTypeNodeBrowse()

        /// <summary>
        /// Breadth-first walk below one device node that collects every MethodSet object together
        /// with its Method children. It only descends into objects whose type name contains
        /// "ServerCommunication" and ends with "ServiceType".
        /// </summary>
        private IList<ReferenceDescription> ServerCommunicationDeviceTypeNodeBrowse(ExpandedNodeId nodeToRead)
        {
            this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::ServerCommunicationDeviceTypeNodeBrowse(): (+)", OpcuaClientLogEntryCategoryClass,
                    TraceEventType.Information));

            // The expanded id is resolved against the session's namespace table before browsing.
            var nodeId = ExpandedNodeId.ToNodeId(nodeToRead, this._session.NamespaceUris);
            var result = new List<ReferenceDescription>();
            var nextLevel = new List<ReferenceDescription>();
            // currentLevel is the collection returned by the browse and is reused as the buffer
            // for each next level; a null browse result ends the walk at once.
            var currentLevel = this.OpcuaServerNodeBrowse(nodeId);

            while (currentLevel != null && currentLevel.Count > 0)
            {
                nextLevel.Clear();
                foreach (var refDesc in currentLevel)
                {
                    // Only objects are examined; variables and methods at this level are ignored.
                    if (refDesc.NodeClass != NodeClass.Object) continue;

                    var children = this.OpcuaServerNodeBrowse(ExpandedNodeId.ToNodeId(refDesc.NodeId, this._session.NamespaceUris));
                    var typeName = this.ReadNodeBrowseName(refDesc.TypeDefinition);
                    // Objects without children are skipped, so an empty MethodSet is not reported.
                    if (children == null || children.Count <= 0) continue;

                    // Service objects are not added themselves; their children become the next
                    // level to search.
                    if (typeName.Contains("ServerCommunication") && typeName.EndsWith("ServiceType"))
                    {
                        nextLevel.AddRange(children);
                        continue;
                    }

                    // A MethodSet is taken only from a non-zero namespace, and the walk does not
                    // descend below it.
                    if (refDesc.NodeId.NamespaceIndex <= 0 || refDesc.BrowseName.Name != "MethodSet") continue;

                    result.Add(refDesc);
                    foreach (var child in children)
                    {
                        if (child.NodeClass == NodeClass.Method)
                        {
                            result.Add(child);
                        }
                    }
                }

                // The next level is copied before nextLevel is cleared at the top of the loop, so
                // the walk continues until a level yields no service objects.
                currentLevel.Clear();
                currentLevel.AddRange(nextLevel);
            }

            this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::ServerCommunicationDeviceTypeNodeBrowse(): (-)", OpcuaClientLogEntryCategoryClass,
                    TraceEventType.Information));

            return result;

        }

        #endregion

        #region OpcuaServerAllNodeBrowse()

        /// <summary>
        /// Walks the server's object tree from the Objects folder. It first searches level by level
        /// for the first node whose type name contains "CommunicationServerType", then collects
        /// variables, MethodSets and supported sub-devices beneath it. It also rebuilds the device
        /// lookup returned by GetServerCommunicationDevices, and returns null when disconnected.
        /// </summary>
        public IList<ReferenceDescription> OpcuaServerAllNodeBrowse()
        {
            this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::OpcuaServerAllNodeBrowse(): (+)", OpcuaClientLogEntryCategoryClass,
                    TraceEventType.Information));

            if (!this.Connected())
            {
                this.Logger?.Log(new CommServerLogEntry("OpcuaClientWrapper::OpcuaServerAllNodeBrowse(): (-) ERROR - Session isn't connected", OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                return null;
            }

            // Replaced on every call, so the lookup reflects only this browse; when disconnected,
            // the previous dictionary is kept.
            this._expandedNodeId = new Dictionary<string, ExpandedNodeId>();

            var result = new List<ReferenceDescription>();
            var nextLevel = new List<ReferenceDescription>();
            // While true, each level is scanned only for the communication server node, and nodes
            // with other types are skipped.
            var seekingCommunicationServer = true;

            var currentLevel = this.OpcuaServerNodeBrowse(ObjectIds.ObjectsFolder);
            while (currentLevel != null && currentLevel.Count > 0)
            {
                nextLevel.Clear();
                foreach (var reference in currentLevel)
                {
                    // A reference without a type definition gets an empty type name instead of a
                    // cache lookup.
                    var typeName = reference.TypeDefinition == ExpandedNodeId.Null ? string.Empty : this.ReadNodeBrowseName(reference.TypeDefinition);
                    if (seekingCommunicationServer && !typeName.Contains("CommunicationServerType")) continue;

                    if (reference.NodeClass == NodeClass.Object)
                    {
                        var children = this.OpcuaServerNodeBrowse(ExpandedNodeId.ToNodeId(reference.NodeId, this._session.NamespaceUris));
                        if (children != null && children.Count > 0)
                        {
                            // SubDevices holds the devices: each supported device is registered
                            // and its service methods are gathered, but SubDevices itself is not
                            // descended further.
                            if (reference.NodeId.NamespaceIndex > 0 && reference.BrowseName.Name == "SubDevices")
                            {
                                foreach (var device in children)
                                {
                                    var deviceTypeName = this.ReadNodeBrowseName(device.TypeDefinition);
                                    // Only devices whose type name contains one of these three
                                    // patterns are kept; others are skipped silently.
                                    if (!deviceTypeName.Contains("ServerCommunicationPROFINETDeviceType")
                                        && !deviceTypeName.Contains("ServerCommunicationPROFIBUSDeviceType")
                                        && !deviceTypeName.Contains("ServerCommunicationFFH1DeviceType"))
                                    {
                                        continue;
                                    }

                                    // The key is normalised by removing spaces and turning commas
                                    // into hyphens, so "Dev 1,A" becomes "Dev1-A".
                                    var browserNameStr = device.BrowseName.Name;
                                    browserNameStr = browserNameStr.Replace(" ", "");
                                    browserNameStr = browserNameStr.Replace(',', '-');

                                    // Drops the first 21 characters when the name contains
                                    // ":ServerCommunication", otherwise the first 19. For example,
                                    // "ServerCommunicationFFH1DeviceType" loses 19 characters and
                                    // becomes "FFH1DeviceType".
                                    if (deviceTypeName.Contains(":ServerCommunication"))
                                    {
                                        deviceTypeName = deviceTypeName.Substring(21, deviceTypeName.Length - 21);
                                    }
                                    else
                                    {
                                        deviceTypeName = deviceTypeName.Substring(19, deviceTypeName.Length - 19);
                                    }

                                    // Dictionary.Add throws ArgumentException when two devices
                                    // produce the same key. Nothing here catches it, so the
                                    // exception leaves this method.
                                    this._expandedNodeId.Add(browserNameStr + ", " + deviceTypeName, device.NodeId);
                                    result.Add(device);
                                    // The device is listed before its MethodSets and methods, so
                                    // results keep device-then-methods order.
                                    var serviceMethods = this.ServerCommunicationDeviceTypeNodeBrowse(device.NodeId);
                                    result.AddRange(serviceMethods);
                                }
                            }
                            else if (reference.NodeId.NamespaceIndex > 0 && reference.BrowseName.Name == "MethodSet")
                            {
                                // A MethodSet found outside a device is listed with its Method
                                // children only, and not browsed further.
                                result.Add(reference);
                                foreach (var rd in children)
                                {
                                    if (rd.NodeClass == NodeClass.Method)
                                    {
                                        result.Add(rd);
                                    }
                                }
                            }
                            else
                            {
                                // Every other object with children is descended into on the next
                                // level.
                                nextLevel.AddRange(children);
                            }
                        }
                    }
                    else if (reference.NodeClass == NodeClass.Variable)
                    {
                        // Variables count only after the communication server has been found, and
                        // only from a non-zero namespace.
                        if (!seekingCommunicationServer && reference.NodeId.NamespaceIndex > 0)
                        {
                            result.Add(reference);
                        }
                    }

                    // Only the first matching reference reaches this point while searching. It is
                    // added once, the flag flips, and the rest of that level is abandoned, so the
                    // next level holds only that node's children.
                    if (!seekingCommunicationServer) continue;

                    result.Add(reference);
                    seekingCommunicationServer = false;
                    break;
                }

                currentLevel.Clear();
                currentLevel.AddRange(nextLevel);
            }

            this.Logger?.Log(new CommServerLogEntry($"OpcuaClientWrapper::OpcuaServerAllNodeBrowse(): (-) the return list count is {result.Count}", OpcuaClientLogEntryCategoryClass,
                TraceEventType.Information));
            return result;
        }

        #endregion

        #region GetServerCommunicationDevices()

        /// <summary>
        /// Returns the dictionary built by the last OpcuaServerAllNodeBrowse itself, not a copy; it
        /// is null before the first browse.
        /// </summary>
        public Dictionary<string, ExpandedNodeId>
            GetServerCommunicationDevices()
        {
            return this._expandedNodeId;
        }

        #endregion

        #region OnKeepAlive()

        /// <summary>
        /// Keep-alive handler for the current session: it tracks the server state, completes the
        /// connect wait, and starts a reconnect on a bad status. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        private void OnKeepAlive(ISession session, KeepAliveEventArgs keepAliveEventArgs)
        {
            // Events from a session that is no longer current, such as one replaced by reconnect,
            // are ignored.
            if (keepAliveEventArgs == null || this._session == null || session != this._session) return;

            // The state is stored and reported only on change, so subscribers see transitions
            // rather than every keep-alive.
            if (this._serverState != keepAliveEventArgs.CurrentState)
            {
                this._serverState = keepAliveEventArgs.CurrentState;
                this.OnConnectionStatusUpdate(this._session, keepAliveEventArgs);
            }

            // TrySetResult makes repeated Running keep-alives harmless, and a source already
            // cancelled by DisconnectSession stays cancelled.
            if (this._serverState == ServerState.Running)
            {
                this.ReconnectCompleteTaskCompletionSource.TrySetResult(true);
            }

            try
            {
                // A good status ends the handler; only bad ones lead to a reconnect.
                if (!ServiceResult.IsBad(keepAliveEventArgs.Status)) return;

                if (this.ReconnectPeriod <= 0)
                {
                    this.Logger?.Log(new CommServerLogEntry(
                        $"OpcuaClientWrapper::StandardClient_KeepAlive(): ERROR - Communication Error ({keepAliveEventArgs.Status}. ReconnectPeriod is {ReconnectPeriod}).  Event Server State {keepAliveEventArgs.CurrentState}",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error));
                    return;
                }

                if (this._session == null) return;

                this.Logger?.Log(new CommServerLogEntry(
                    $"OpcuaClientWrapper::StandardClient_KeepAlive(): (+) Reconnecting in {ReconnectPeriod}s. Event Server State {keepAliveEventArgs.CurrentState}. connected [{Connected()}]",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Warning));

                // ReconnectPeriod seconds become milliseconds, 1 giving 1000. The handler calls
                // OnServerConnectionReconnectComplete when it finishes.
                var state = this._sessionReconnectHandler.BeginReconnect(this._session, this.ReconnectPeriod * 1000, this.OnServerConnectionReconnectComplete);

                this.Logger?.Log(new CommServerLogEntry(
                    $"OpcuaClientWrapper::StandardClient_KeepAlive(): (-) BeginReconnect() is returned. The returned state is {state}. Event Server State {keepAliveEventArgs.CurrentState}. connected [{Connected()}]",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Warning));
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::StandardClient_KeepAlive(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
            }
        }

        #endregion

        #region OnConnectionStatusUpdate()

        /// <summary>
        /// Logs the new state and forwards the keep-alive arguments to ConnectionStatusUpdate
        /// subscribers, with the session as sender.
        /// </summary>
        private void OnConnectionStatusUpdate(object sender, KeepAliveEventArgs keepAliveEventArgs)
        {
            this.Logger?.Log(new CommServerLogEntry(
                $"OpcuaClientWrapper::OnConnectionStatusUpdate(): Event Server State: {keepAliveEventArgs.CurrentState}",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Warning));

            this.ConnectionStatusUpdate?.Invoke(sender, keepAliveEventArgs);
        }

        #endregion

        #region Server_ReconnectComplete()

        /// <summary>
        /// Finishes a reconnect. When the handler produced a different session, the old one is
        /// unhooked and disposed and the new one becomes current with keep-alives attached.
        /// Exceptions are logged and swallowed.
        /// </summary>
        private void OnServerConnectionReconnectComplete(object sender, EventArgs e)
        {
            this.Logger?.Log(new CommServerLogEntry(
                    $"OpcuaClientWrapper::Server_ReconnectComplete(): (+) OPC-UA Server State {this._serverState}",
                    OpcuaClientLogEntryCategoryClass, TraceEventType.Warning));

            try
            {
                // Completions from a handler that was already replaced or disposed are ignored.
                if (sender != this._sessionReconnectHandler) return;

                // When the handler reconnected the existing session in place, nothing needs
                // swapping.
                if (this._sessionReconnectHandler.Session != null && this._session != this._sessionReconnectHandler.Session)
                {
                    var session = this._session;
                    // Unhooked before the swap so the old session's keep-alives cannot reach
                    // OnKeepAlive while it is being disposed.
                    session.KeepAlive -= this.OnKeepAlive;

                    lock (this.LockObject)
                    {
                        // The as cast yields null when the handler's session is not a Session,
                        // which leaves _session null and makes Connected() false.
                        this._session = this._sessionReconnectHandler.Session as Session;
                    }

                    if (this._session != null)
                    {
                        // The interval is set again on the new session because it is a separate
                        // object from the one configured at connect.
                        this._session.KeepAliveInterval = KeepAliveInterval;
                        this._session.KeepAlive += this.OnKeepAlive;
                    }

                    // The old session is disposed only after the new one is current, and any
                    // dispose error is suppressed.
                    Utils.SilentDispose(session);

                    this.Logger?.Log(new CommServerLogEntry(
                        $"OpcuaClientWrapper::Server_ReconnectComplete(): Session is different and connected {this._session?.Connected} Server State {this._serverState}",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Warning));
                }
            }
            catch (Exception exception)
            {
                var logEntry =
                    new CommServerLogEntry("OpcuaClientWrapper::Server_ReconnectComplete(): ERROR",
                        OpcuaClientLogEntryCategoryClass, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger?.Log(logEntry);
            }

            this.Logger?.Log(new CommServerLogEntry(
                $"OpcuaClientWrapper::Server_ReconnectComplete(): (-) Server State {this._serverState} and Session connected {this._session?.Connected}",
                OpcuaClientLogEntryCategoryClass, TraceEventType.Warning));
        }

        #endregion

        #endregion
    }
}

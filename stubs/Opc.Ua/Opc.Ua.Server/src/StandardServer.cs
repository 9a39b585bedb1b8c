// Stand-in for the OPC UA .NET SDK (Opc.Ua.Server): the standard server. It builds the address space through the
// node managers, keeps sessions and serves the services over the stand-in TCP transport (Opc.Ua.Bindings).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Opc.Ua.Bindings;

namespace Opc.Ua.Server
{
    /// <summary>A server with sessions, node managers and the Browse, Read, Write and Call services.</summary>
    public class StandardServer : ServerBase
    {
        private readonly object m_lock = new object();
        private readonly List<TcpListener> m_listeners = new List<TcpListener>();
        private readonly List<TcpClient> m_connections = new List<TcpClient>();
        private ServerInternalData m_serverInternal;
        private ApplicationConfiguration m_configuration;
        private X509Certificate2 m_serverCertificate;
        private bool m_stopped;

        public StandardServer()
        {
            MessageContext = new ServiceMessageContext();
        }

        protected IServerInternal ServerInternal { get { return m_serverInternal; } }
        protected CertificateValidator CertificateValidator { get { return m_configuration != null ? m_configuration.CertificateValidator : null; } }
        protected ServiceMessageContext MessageContext { get; private set; }
        protected object Lock { get { return m_lock; } }

        public override void Start(ApplicationConfiguration configuration)
        {
            m_configuration = configuration;
            m_stopped = false;
            OnServerStarting(configuration);

            m_serverCertificate = configuration.SecurityConfiguration.ApplicationCertificate.Certificate;
            var namespaces = new NamespaceTable();
            if (!string.IsNullOrEmpty(configuration.ApplicationUri)) namespaces.GetIndexOrAppend(configuration.ApplicationUri);
            m_serverInternal = new ServerInternalData
            {
                NamespaceUris = namespaces,
                SessionManager = new SessionManager(),
                Status = new ServerStatusState(),
                ServerProperties = LoadServerProperties()
            };
            MessageContext.NamespaceUris = namespaces;
            m_serverInternal.DefaultSystemContext = new ServerSystemContext(m_serverInternal);
            m_serverInternal.CoreNodeManager = new CoreNodeManager(m_serverInternal);
            m_serverInternal.NodeManager = CreateMasterNodeManager(m_serverInternal, configuration);
            m_serverInternal.NodeManager.Startup();
            OnNodeManagerStarted(m_serverInternal);

            SetServerState(ServerState.Running);
            OnServerStarted(m_serverInternal);
            StartListeners(configuration.ServerConfiguration.BaseAddresses);
        }

        /// <summary>
        /// Stop here never calls OnServerStopping, so an override of that hook does not run on
        /// shutdown. The SDK's Stop calls OnServerStopping before it tears the server down.
        /// </summary>
        public override void Stop()
        {
            StopListeners();
            lock (m_lock)
            {
                if (m_stopped) return;
                m_stopped = true;
            }
            if (m_serverInternal != null && m_serverInternal.NodeManager != null)
            {
                m_serverInternal.NodeManager.Shutdown();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
                if (m_serverInternal != null && m_serverInternal.NodeManager != null) m_serverInternal.NodeManager.Dispose();
            }
            base.Dispose(disposing);
        }

        protected virtual void OnServerStarting(ApplicationConfiguration configuration) { }

        protected virtual void OnServerStarted(IServerInternal server) { }

        protected virtual void OnNodeManagerStarted(IServerInternal server) { }

        /// <summary>Stops taking requests before the server shuts down.</summary>
        protected virtual void OnServerStopping()
        {
            StopListeners();
        }

        protected virtual MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new MasterNodeManager(server, configuration, null);
        }

        /// <summary>The properties the server reports about itself; the application says what they are.</summary>
        protected virtual ServerProperties LoadServerProperties()
        {
            return new ServerProperties();
        }

        protected void SetServerState(ServerState state)
        {
            if (m_serverInternal != null) m_serverInternal.CurrentState = state;
        }

        #region Services

        /// <summary>Makes a session for the client; its certificate, when given, must pass the certificate validator.</summary>
        public virtual ResponseHeader CreateSession(RequestHeader requestHeader, string secureChannelId, X509Certificate2 clientCertificate, string clientApplicationUri, string sessionName, out NodeId authenticationToken, out byte[] serverCertificate)
        {
            authenticationToken = null;
            serverCertificate = m_serverCertificate != null ? m_serverCertificate.RawData : null;
            // Only a certificate that is present gets validated, and the client application URI is
            // never compared with the URI inside the certificate. The SDK requires a client
            // certificate on secured endpoints and rejects a session whose application URI does
            // not match it.
            if (clientCertificate != null)
            {
                if (CertificateValidator == null) throw new ServiceResultException(StatusCodes.BadCertificateUntrusted);
                CertificateValidator.Validate(clientCertificate);
            }
            Session session = m_serverInternal.SessionManager.CreateSession(secureChannelId, clientCertificate, clientApplicationUri, sessionName);
            authenticationToken = session.AuthenticationToken;
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        /// <summary>Activates a session with a user identity token; the password of a user name token is decrypted with the server key.</summary>
        public virtual ResponseHeader ActivateSession(
            RequestHeader requestHeader,
            SignatureData clientSignature,
            SignedSoftwareCertificateCollection clientSoftwareCertificates,
            StringCollection localeIds,
            ExtensionObject userIdentityToken,
            SignatureData userTokenSignature,
            out byte[] serverNonce,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            // The fresh server nonce is neither stored nor sent back on the wire, and the client
            // and user token signatures are ignored. The SDK keeps the nonce for the next
            // activation and checks both signatures on secured channels.
            serverNonce = new byte[32];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(serverNonce);
            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();

            Session session = m_serverInternal.SessionManager.Find(requestHeader != null ? requestHeader.AuthenticationToken : null);
            if (session == null) throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
            UserIdentityToken token = (userIdentityToken != null ? userIdentityToken.Body : null) as UserIdentityToken ?? new AnonymousIdentityToken();
            UserTokenType tokenType = token is UserNameIdentityToken ? UserTokenType.UserName : token is X509IdentityToken ? UserTokenType.Certificate : token is IssuedIdentityToken ? UserTokenType.IssuedToken : UserTokenType.Anonymous;
            // This stub takes the first configured policy that matches the token's type. The SDK
            // instead looks up the token's PolicyId among the user token policies of the endpoint.
            UserTokenPolicy policy = m_configuration.ServerConfiguration.UserTokenPolicies.FirstOrDefault(p => p.TokenType == tokenType);
            if (policy == null) throw new ServiceResultException(StatusCodes.BadIdentityTokenInvalid, "The server does not accept " + tokenType + " tokens.");

            UserNameIdentityToken userName = token as UserNameIdentityToken;
            if (userName != null && userName.Password != null)
            {
                userName.DecryptedPassword = DecryptPassword(userName);
            }
            m_serverInternal.SessionManager.ActivateSession(session, token, policy);
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        public virtual ResponseHeader CloseSession(RequestHeader requestHeader, bool deleteSubscriptions)
        {
            Session session = m_serverInternal.SessionManager.Find(requestHeader != null ? requestHeader.AuthenticationToken : null);
            if (session == null) throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
            m_serverInternal.SessionManager.CloseSession(session);
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        public virtual ResponseHeader Browse(RequestHeader requestHeader, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            OperationContext context = ValidateRequest(requestHeader);
            results = new BrowseResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            // Only the node id of each description is passed on. Browse direction, reference type
            // filter and result mask are ignored, and no continuation points are made, unlike the
            // SDK's Browse.
            foreach (BrowseDescription description in nodesToBrowse)
            {
                results.Add(m_serverInternal.NodeManager.Browse(context, description.NodeId));
            }
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        public virtual ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            OperationContext context = ValidateRequest(requestHeader);
            // timestampsToReturn is dropped here, whereas the SDK passes it on so that each value
            // carries the requested timestamps.
            m_serverInternal.NodeManager.Read(context, maxAge, nodesToRead, out results, out diagnosticInfos);
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        public virtual ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            OperationContext context = ValidateRequest(requestHeader);
            m_serverInternal.NodeManager.Write(context, nodesToWrite, out results, out diagnosticInfos);
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        public virtual ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            OperationContext context = ValidateRequest(requestHeader);
            m_serverInternal.NodeManager.Call(context, methodsToCall, out results, out diagnosticInfos);
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        /// <summary>This server keeps no subscriptions, so every subscription id is unknown.</summary>
        public virtual ResponseHeader SetTriggering(RequestHeader requestHeader, uint subscriptionId, uint triggeringItemId, UInt32Collection linksToAdd, UInt32Collection linksToRemove, out StatusCodeCollection addResults, out DiagnosticInfoCollection addDiagnosticInfos, out StatusCodeCollection removeResults, out DiagnosticInfoCollection removeDiagnosticInfos)
        {
            ValidateRequest(requestHeader);
            addResults = null;
            addDiagnosticInfos = null;
            removeResults = null;
            removeDiagnosticInfos = null;
            throw new ServiceResultException(StatusCodes.BadSubscriptionIdInvalid);
        }

        private OperationContext ValidateRequest(RequestHeader requestHeader)
        {
            // The session is found by its token alone. The SDK also checks that the request came
            // in on the session's own secure channel and that the session has not timed out.
            Session session = m_serverInternal.SessionManager.Find(requestHeader != null ? requestHeader.AuthenticationToken : null);
            if (session == null) throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
            if (!session.Activated) throw new ServiceResultException(StatusCodes.BadSessionNotActivated);
            return new OperationContext(requestHeader, session);
        }

        protected static ResponseHeader CreateResponse(RequestHeader requestHeader, uint code)
        {
            return new ResponseHeader { RequestHandle = requestHeader != null ? requestHeader.RequestHandle : 0, ServiceResult = code };
        }

        private string DecryptPassword(UserNameIdentityToken token)
        {
            if (string.IsNullOrEmpty(token.EncryptionAlgorithm))
            {
                return Encoding.UTF8.GetString(token.Password);
            }
            RSA key = CertificateFactory.GetPrivateKey(m_serverCertificate);
            if (key == null) throw new ServiceResultException(StatusCodes.BadIdentityTokenInvalid, "The server has no private key.");
            try
            {
                // The whole decrypted buffer is taken as the UTF-8 password. The SDK's encrypted
                // secret carries a length prefix and the server nonce after the password, and the
                // SDK strips and checks both.
                return Encoding.UTF8.GetString(key.Decrypt(token.Password, RSAEncryptionPadding.OaepSHA1));
            }
            catch (CryptographicException e)
            {
                throw new ServiceResultException(e, StatusCodes.BadIdentityTokenInvalid);
            }
        }

        #endregion

        #region Transport

        private void StartListeners(IEnumerable<string> baseAddresses)
        {
            foreach (string address in baseAddresses.Where(a => a.StartsWith("opc.tcp://", StringComparison.OrdinalIgnoreCase)))
            {
                var uri = new Uri(address);
                IPAddress ip;
                if (!IPAddress.TryParse(uri.Host, out ip)) ip = string.Equals(uri.Host, "localhost", StringComparison.OrdinalIgnoreCase) ? IPAddress.Loopback : IPAddress.Any;
                var listener = new TcpListener(ip, uri.Port);
                listener.Start();
                lock (m_lock) m_listeners.Add(listener);
                var thread = new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "OPC UA listener " + address };
                thread.Start();
                Utils.Trace("Listening on {0}", address);
            }
        }

        private void StopListeners()
        {
            List<TcpListener> listeners;
            List<TcpClient> connections;
            lock (m_lock)
            {
                listeners = m_listeners.ToList();
                connections = m_connections.ToList();
                m_listeners.Clear();
                m_connections.Clear();
            }
            foreach (TcpListener listener in listeners) listener.Stop();
            foreach (TcpClient connection in connections) connection.Close();
        }

        private void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (m_lock) m_connections.Add(client);
                var thread = new Thread(() => Serve(client)) { IsBackground = true, Name = "OPC UA channel" };
                thread.Start();
            }
        }

        /// <summary>Serves one connection (one secure channel) until it closes.</summary>
        private void Serve(TcpClient client)
        {
            // This stub treats each TCP connection as one secure channel, with no Hello,
            // OpenSecureChannel or security handshake. Messages travel unsigned and unencrypted in
            // the stub's own framing, unlike the opc.tcp protocol of the SDK.
            string channelId = "uatcp-" + Guid.NewGuid().ToString("N");
            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    while (true)
                    {
                        byte[] request = MessageFraming.ReadMessage(stream);
                        if (request == null) break;
                        SecureChannelContext.Current = new SecureChannelContext(channelId);
                        MessageFraming.WriteMessage(stream, Dispatch(channelId, request));
                    }
                }
            }
            catch (Exception e)
            {
                Utils.Trace("Channel {0} closed: {1}", channelId, e.Message);
            }
            finally
            {
                SecureChannelContext.Current = null;
                lock (m_lock) m_connections.Remove(client);
                client.Close();
                if (m_serverInternal != null) m_serverInternal.SessionManager.CloseChannel(channelId);
            }
        }

        /// <summary>Decodes a request, runs the service and encodes its response (service result first).</summary>
        private byte[] Dispatch(string channelId, byte[] body)
        {
            var decoder = new MessageDecoder(body);
            var encoder = new MessageEncoder();
            string service = decoder.ReadString();
            var header = new RequestHeader { AuthenticationToken = decoder.ReadNodeId(), RequestHandle = decoder.ReadUInt32() };
            var payload = new MessageEncoder();
            ResponseHeader response;
            try
            {
                response = Invoke(service, channelId, header, decoder, payload);
            }
            catch (ServiceResultException e)
            {
                response = new ResponseHeader { RequestHandle = header.RequestHandle, ServiceResult = e.StatusCode };
                payload = new MessageEncoder();
            }
            catch (Exception e)
            {
                Utils.Trace(Utils.TraceMasks.Error, "Service {0} failed: {1}", service, e);
                response = new ResponseHeader { RequestHandle = header.RequestHandle, ServiceResult = StatusCodes.BadUnexpectedError };
                payload = new MessageEncoder();
            }
            encoder.WriteStatusCode(response.ServiceResult);
            byte[] bytes = payload.ToArray();
            encoder.WriteByteString(bytes);
            return encoder.ToArray();
        }

        private ResponseHeader Invoke(string service, string channelId, RequestHeader header, MessageDecoder decoder, MessageEncoder payload)
        {
            switch (service)
            {
                case MessageTypes.CreateSession:
                {
                    byte[] certificate = decoder.ReadByteString();
                    string applicationUri = decoder.ReadString();
                    string sessionName = decoder.ReadString();
                    NodeId token;
                    byte[] serverCertificate;
                    ResponseHeader response = CreateSession(header, channelId, certificate != null ? new X509Certificate2(certificate) : null, applicationUri, sessionName, out token, out serverCertificate);
                    payload.WriteNodeId(token);
                    payload.WriteByteString(serverCertificate);
                    return response;
                }
                case MessageTypes.ActivateSession:
                {
                    UserIdentityToken token;
                    switch (decoder.ReadInt32())
                    {
                        case (int)UserTokenType.UserName:
                            token = new UserNameIdentityToken { UserName = decoder.ReadString(), Password = decoder.ReadByteString(), EncryptionAlgorithm = decoder.ReadString() };
                            break;
                        case (int)UserTokenType.Certificate:
                            token = new X509IdentityToken { CertificateData = decoder.ReadByteString() };
                            break;
                        default:
                            token = new AnonymousIdentityToken();
                            break;
                    }
                    byte[] nonce;
                    StatusCodeCollection results;
                    DiagnosticInfoCollection diagnostics;
                    return ActivateSession(header, null, new SignedSoftwareCertificateCollection(), new StringCollection(), new ExtensionObject(token), null, out nonce, out results, out diagnostics);
                }
                case MessageTypes.CloseSession:
                    return CloseSession(header, true);
                case MessageTypes.Browse:
                {
                    var nodes = new BrowseDescriptionCollection();
                    int count = decoder.ReadInt32();
                    for (int i = 0; i < count; i++) nodes.Add(new BrowseDescription { NodeId = decoder.ReadNodeId() });
                    BrowseResultCollection results;
                    DiagnosticInfoCollection diagnostics;
                    ResponseHeader response = Browse(header, nodes, out results, out diagnostics);
                    payload.WriteInt32(results.Count);
                    foreach (BrowseResult result in results)
                    {
                        payload.WriteStatusCode(result.StatusCode);
                        payload.WriteInt32(result.References.Count);
                        foreach (ReferenceDescription reference in result.References)
                        {
                            payload.WriteNodeId(reference.ReferenceTypeId);
                            payload.WriteBoolean(reference.IsForward);
                            payload.WriteNodeId(reference.NodeId != null ? reference.NodeId.InnerNodeId : null);
                            payload.WriteString(reference.BrowseName != null ? reference.BrowseName.ToString() : null);
                            payload.WriteString(reference.DisplayName != null ? reference.DisplayName.Text : null);
                            payload.WriteInt32((int)reference.NodeClass);
                            payload.WriteNodeId(reference.TypeDefinition != null ? reference.TypeDefinition.InnerNodeId : null);
                        }
                    }
                    return response;
                }
                case MessageTypes.Read:
                {
                    var nodes = new ReadValueIdCollection();
                    int count = decoder.ReadInt32();
                    for (int i = 0; i < count; i++) nodes.Add(new ReadValueId { NodeId = decoder.ReadNodeId(), AttributeId = decoder.ReadUInt32() });
                    DataValueCollection results;
                    DiagnosticInfoCollection diagnostics;
                    ResponseHeader response = Read(header, 0, TimestampsToReturn.Both, nodes, out results, out diagnostics);
                    payload.WriteInt32(results.Count);
                    foreach (DataValue value in results) payload.WriteDataValue(value);
                    return response;
                }
                case MessageTypes.Write:
                {
                    var nodes = new WriteValueCollection();
                    int count = decoder.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        nodes.Add(new WriteValue { NodeId = decoder.ReadNodeId(), AttributeId = decoder.ReadUInt32(), IndexRange = decoder.ReadString(), Value = decoder.ReadDataValue() });
                    }
                    StatusCodeCollection results;
                    DiagnosticInfoCollection diagnostics;
                    ResponseHeader response = Write(header, nodes, out results, out diagnostics);
                    payload.WriteInt32(results.Count);
                    foreach (StatusCode result in results) payload.WriteStatusCode(result);
                    return response;
                }
                case MessageTypes.Call:
                {
                    var methods = new CallMethodRequestCollection();
                    int count = decoder.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var method = new CallMethodRequest { ObjectId = decoder.ReadNodeId(), MethodId = decoder.ReadNodeId() };
                        int inputs = decoder.ReadInt32();
                        for (int j = 0; j < inputs; j++) method.InputArguments.Add(new Variant(decoder.ReadVariant()));
                        methods.Add(method);
                    }
                    CallMethodResultCollection results;
                    DiagnosticInfoCollection diagnostics;
                    ResponseHeader response = Call(header, methods, out results, out diagnostics);
                    payload.WriteInt32(results != null ? results.Count : 0);
                    foreach (CallMethodResult result in results ?? new CallMethodResultCollection())
                    {
                        payload.WriteStatusCode(result.StatusCode);
                        StatusCodeCollection inputResults = result.InputArgumentResults ?? new StatusCodeCollection();
                        payload.WriteInt32(inputResults.Count);
                        foreach (StatusCode code in inputResults) payload.WriteStatusCode(code);
                        VariantCollection outputs = result.OutputArguments ?? new VariantCollection();
                        payload.WriteInt32(outputs.Count);
                        foreach (Variant output in outputs) payload.WriteVariant(output.Value);
                    }
                    return response;
                }
                default:
                    throw new ServiceResultException(StatusCodes.BadServiceUnsupported, "Unknown service " + service);
            }
        }

        #endregion
    }
}

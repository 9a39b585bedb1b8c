// Stand-in for the OPC UA .NET SDK (Opc.Ua.Client): a client session over the stand-in TCP transport
// (Opc.Ua.Bindings), with the Browse, Read, Write and Call services.
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Opc.Ua.Bindings;

namespace Opc.Ua.Client
{
    /// <summary>A session with a server at an opc.tcp endpoint URL.</summary>
    public partial class Session : ISession, IDisposable
    {
        private readonly object m_lock = new object();
        private Timer m_keepAliveTimer;
        private int m_keepAliveInterval = 5000;
        private bool m_keepAliveFailed;
        private TcpClient m_client;
        private NetworkStream m_stream;
        private NodeId m_authenticationToken;
        private uint m_requestHandle;

        private Session() { }

        public string EndpointUrl { get; private set; }
        public X509Certificate2 ServerCertificate { get; private set; }
        public string SessionName { get; private set; }

        /// <summary>The server's namespace table, read when the session is created.</summary>
        public NamespaceTable NamespaceUris { get; private set; } = new NamespaceTable();

        /// <summary>True while the connection is open and the last keep-alive reached the server.</summary>
        public bool Connected { get { return m_stream != null && !m_keepAliveFailed; } }

        /// <summary>Milliseconds between keep-alives (reads of the server state).</summary>
        public int KeepAliveInterval
        {
            get { return m_keepAliveInterval; }
            set
            {
                m_keepAliveInterval = value;
                if (m_keepAliveTimer != null) m_keepAliveTimer.Change(value, Timeout.Infinite);
            }
        }

        /// <summary>Raised after each keep-alive, with the server state or the error.</summary>
        public event KeepAliveEventHandler KeepAlive;

        /// <summary>
        /// Connects, creates a session (the client certificate is checked by the server) and activates it with the
        /// user identity (anonymous when null). A user name password is encrypted with the server certificate.
        /// </summary>
        /// <param name="serverCertificateValidator">When given, the server certificate must pass it before the session is activated.</param>
        public static Task<Session> Create(string endpointUrl, X509Certificate2 clientCertificate, string applicationUri, string sessionName, IUserIdentity identity, CertificateValidator serverCertificateValidator = null)
        {
            // The whole connect, CreateSession and ActivateSession exchange runs on the calling
            // thread, and an already finished task is returned. The SDK's Session.Create does this
            // work asynchronously.
            var uri = new Uri(endpointUrl);
            var session = new Session { EndpointUrl = endpointUrl, SessionName = sessionName };
            // A server that stops answering ends a request with an error instead of leaving the client waiting for ever.
            session.m_client = new TcpClient { ReceiveTimeout = 120000 };
            try
            {
                session.m_client.Connect(uri.Host, uri.Port);
                session.m_stream = session.m_client.GetStream();

                MessageDecoder created = session.Send(MessageTypes.CreateSession, e =>
                {
                    e.WriteByteString(clientCertificate != null ? clientCertificate.RawData : null);
                    e.WriteString(applicationUri);
                    e.WriteString(sessionName);
                });
                session.m_authenticationToken = created.ReadNodeId();
                byte[] serverCertificate = created.ReadByteString();
                session.ServerCertificate = serverCertificate != null ? new X509Certificate2(serverCertificate) : null;
                if (serverCertificateValidator != null) serverCertificateValidator.Validate(session.ServerCertificate);

                UserIdentityToken token = identity != null ? identity.GetIdentityToken() : new AnonymousIdentityToken();
                // ActivateSession carries only the identity token. It has no client signature over
                // the server certificate and nonce, which real OPC UA ActivateSession includes,
                // and CreateSession above sends no client nonce.
                session.Send(MessageTypes.ActivateSession, e => session.WriteToken(e, token));
                session.FetchNamespaceTable();
                session.m_keepAliveTimer = new Timer(session.OnKeepAlive, null, session.m_keepAliveInterval, Timeout.Infinite);
                return Task.FromResult(session);
            }
            catch (Exception)
            {
                session.Dispose();
                throw;
            }
        }

        public BrowseResultCollection Browse(BrowseDescriptionCollection nodesToBrowse)
        {
            // Only the NodeId of each description is sent. Browse direction, reference type,
            // subtype flag and node class and result masks are ignored, so all references come
            // back, and no continuation points are returned, unlike the SDK.
            MessageDecoder d = Send(MessageTypes.Browse, e =>
            {
                e.WriteInt32(nodesToBrowse.Count);
                foreach (BrowseDescription node in nodesToBrowse) e.WriteNodeId(node.NodeId);
            });
            var results = new BrowseResultCollection();
            int count = d.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var result = new BrowseResult { StatusCode = d.ReadStatusCode() };
                int references = d.ReadInt32();
                for (int j = 0; j < references; j++)
                {
                    var reference = new ReferenceDescription { ReferenceTypeId = d.ReadNodeId(), IsForward = d.ReadBoolean(), NodeId = d.ReadNodeId() };
                    string browseName = d.ReadString();
                    reference.BrowseName = browseName != null ? QualifiedName.Parse(browseName) : null;
                    string displayName = d.ReadString();
                    reference.DisplayName = displayName != null ? new LocalizedText(displayName) : null;
                    reference.NodeClass = (NodeClass)d.ReadInt32();
                    reference.TypeDefinition = d.ReadNodeId();
                    result.References.Add(reference);
                }
                results.Add(result);
            }
            return results;
        }

        public ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // Only NodeId and AttributeId go out per node, so IndexRange and DataEncoding are
            // dropped. requestHeader, maxAge and timestampsToReturn are ignored, diagnosticInfos
            // stays empty and the returned ResponseHeader is a default one, unlike the SDK, which
            // returns the server's header.
            MessageDecoder d = Send(MessageTypes.Read, e =>
            {
                e.WriteInt32(nodesToRead.Count);
                foreach (ReadValueId node in nodesToRead)
                {
                    e.WriteNodeId(node.NodeId);
                    e.WriteUInt32(node.AttributeId);
                }
            });
            results = new DataValueCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            int count = d.ReadInt32();
            for (int i = 0; i < count; i++) results.Add(d.ReadDataValue());
            return new ResponseHeader();
        }

        public ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // As in Read, requestHeader is ignored, diagnosticInfos stays empty and the
            // ResponseHeader is a default one rather than the server's.
            MessageDecoder d = Send(MessageTypes.Write, e =>
            {
                e.WriteInt32(nodesToWrite.Count);
                foreach (WriteValue node in nodesToWrite)
                {
                    e.WriteNodeId(node.NodeId);
                    e.WriteUInt32(node.AttributeId);
                    e.WriteString(node.IndexRange);
                    e.WriteDataValue(node.Value);
                }
            });
            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            int count = d.ReadInt32();
            for (int i = 0; i < count; i++) results.Add(d.ReadStatusCode());
            return new ResponseHeader();
        }

        public ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // As in Read, requestHeader is ignored, diagnosticInfos stays empty and the
            // ResponseHeader is a default one rather than the server's.
            MessageDecoder d = Send(MessageTypes.Call, e =>
            {
                e.WriteInt32(methodsToCall.Count);
                foreach (CallMethodRequest method in methodsToCall)
                {
                    e.WriteNodeId(method.ObjectId);
                    e.WriteNodeId(method.MethodId);
                    VariantCollection inputs = method.InputArguments ?? new VariantCollection();
                    e.WriteInt32(inputs.Count);
                    foreach (Variant input in inputs) e.WriteVariant(input.Value);
                }
            });
            results = new CallMethodResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            int count = d.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var result = new CallMethodResult { StatusCode = d.ReadStatusCode() };
                int inputs = d.ReadInt32();
                for (int j = 0; j < inputs; j++) result.InputArgumentResults.Add(d.ReadStatusCode());
                int outputs = d.ReadInt32();
                for (int j = 0; j < outputs; j++) result.OutputArguments.Add(new Variant(d.ReadVariant()));
                results.Add(result);
            }
            return new ResponseHeader();
        }

        public void Close()
        {
            if (m_stream != null && m_authenticationToken != null)
            {
                try
                {
                    Send(MessageTypes.CloseSession, e => { });
                }
                catch (Exception)
                {
                }
            }
            Dispose();
        }

        public void Dispose()
        {
            Timer timer = m_keepAliveTimer;
            m_keepAliveTimer = null;
            if (timer != null) timer.Dispose();
            if (m_stream != null) m_stream.Dispose();
            if (m_client != null) m_client.Close();
            m_stream = null;
            m_client = null;
        }

        private DataValueCollection ReadValues(NodeId nodeId)
        {
            DataValueCollection values;
            DiagnosticInfoCollection diagnostics;
            Read(null, 0, TimestampsToReturn.Both, new ReadValueIdCollection { new ReadValueId { NodeId = nodeId, AttributeId = Attributes.Value } }, out values, out diagnostics);
            return values;
        }

        /// <summary>Reads the server's namespace table; a session the server refuses requests keeps the default one.</summary>
        private void FetchNamespaceTable()
        {
            try
            {
                string[] uris = ReadValues(VariableIds.Server_NamespaceArray)[0].Value as string[];
                if (uris != null) NamespaceUris = new NamespaceTable(uris);
            }
            catch (ServiceResultException)
            {
            }
        }

        /// <summary>Reads the server state and raises KeepAlive; a failed read marks the session not connected.</summary>
        private void OnKeepAlive(object state)
        {
            KeepAliveEventArgs args;
            try
            {
                object value = ReadValues(VariableIds.Server_ServerStatus_State)[0].Value;
                m_keepAliveFailed = false;
                args = new KeepAliveEventArgs(ServiceResult.Good, value is int ? (ServerState)(int)value : ServerState.Unknown, DateTime.UtcNow);
            }
            catch (Exception e)
            {
                m_keepAliveFailed = true;
                args = new KeepAliveEventArgs(new ServiceResult(e, StatusCodes.BadCommunicationError), ServerState.Unknown, DateTime.UtcNow);
            }
            KeepAliveEventHandler handler = KeepAlive;
            if (handler != null) handler(this, args);
            Timer timer = m_keepAliveTimer;
            if (timer != null)
            {
                try
                {
                    timer.Change(m_keepAliveInterval, Timeout.Infinite);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void WriteToken(MessageEncoder e, UserIdentityToken token)
        {
            UserNameIdentityToken userName = token as UserNameIdentityToken;
            X509IdentityToken x509 = token as X509IdentityToken;
            if (userName != null)
            {
                e.WriteInt32((int)UserTokenType.UserName);
                e.WriteString(userName.UserName);
                byte[] password = userName.DecryptedPassword != null ? Encoding.UTF8.GetBytes(userName.DecryptedPassword) : userName.Password;
                RSA key = ServerCertificate != null ? ServerCertificate.GetRSAPublicKey() : null;
                if (password != null && key != null)
                {
                    // Only the UTF-8 password bytes are encrypted, always with RSA-OAEP-SHA1. Real
                    // OPC UA encrypts a length-prefixed secret with the server nonce appended and
                    // takes the algorithm from the security policy.
                    e.WriteByteString(key.Encrypt(password, RSAEncryptionPadding.OaepSHA1));
                    e.WriteString("http://www.w3.org/2001/04/xmlenc#rsa-oaep");
                }
                else
                {
                    e.WriteByteString(password);
                    e.WriteString(null);
                }
            }
            else if (x509 != null)
            {
                e.WriteInt32((int)UserTokenType.Certificate);
                // Only the certificate bytes are sent, without the user token signature that real
                // OPC UA requires to prove possession of the private key.
                e.WriteByteString(x509.CertificateData ?? (x509.Certificate != null ? x509.Certificate.RawData : null));
            }
            else
            {
                e.WriteInt32((int)UserTokenType.Anonymous);
            }
        }

        /// <summary>Sends a request and returns the decoder of the response; a bad service result is thrown.</summary>
        private MessageDecoder Send(string service, Action<MessageEncoder> write)
        {
            lock (m_lock)
            {
                if (m_stream == null) throw new ServiceResultException(StatusCodes.BadCommunicationError, "The session is closed.");
                var encoder = new MessageEncoder();
                encoder.WriteString(service);
                encoder.WriteNodeId(m_authenticationToken);
                encoder.WriteUInt32(++m_requestHandle);
                write(encoder);
                MessageFraming.WriteMessage(m_stream, encoder.ToArray());
                byte[] response = MessageFraming.ReadMessage(m_stream);
                if (response == null) throw new ServiceResultException(StatusCodes.BadCommunicationError, "The server closed the connection.");
                var decoder = new MessageDecoder(response);
                StatusCode result = decoder.ReadStatusCode();
                byte[] payload = decoder.ReadByteString();
                if (StatusCode.IsBad(result)) throw new ServiceResultException(result.Code, service + " failed: " + result);
                return new MessageDecoder(payload ?? new byte[0]);
            }
        }
    }
}

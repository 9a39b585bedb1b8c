// Stand-in for the OPC UA .NET SDK (Opc.Ua.Server): server internals, sessions and user impersonation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua.Server
{
    /// <summary>The server state the node managers and the service layer share.</summary>
    public interface IServerInternal
    {
        NamespaceTable NamespaceUris { get; }
        ServerSystemContext DefaultSystemContext { get; }
        SessionManager SessionManager { get; }
        CoreNodeManager CoreNodeManager { get; }
        MasterNodeManager NodeManager { get; }
        ServerStatusState Status { get; }
        ServerState CurrentState { get; set; }
        ServerProperties ServerProperties { get; }
    }

    public class ServerStatusState
    {
        public ServerStatusDataType Value { get; set; } = new ServerStatusDataType();
    }

    internal class ServerInternalData : IServerInternal
    {
        public NamespaceTable NamespaceUris { get; set; }
        public ServerSystemContext DefaultSystemContext { get; set; }
        public SessionManager SessionManager { get; set; }
        public CoreNodeManager CoreNodeManager { get; set; }
        public MasterNodeManager NodeManager { get; set; }
        public ServerStatusState Status { get; set; }
        public ServerProperties ServerProperties { get; set; }

        public ServerState CurrentState
        {
            get { return Status.Value.State; }
            set { Status.Value.State = value; }
        }
    }

    /// <summary>The fixed properties a server reports about itself.</summary>
    public class ServerProperties
    {
        public string ManufacturerName { get; set; }
        public string ProductName { get; set; }
        public string ProductUri { get; set; }
        public string SoftwareVersion { get; set; }
        public string BuildNumber { get; set; }
        public DateTime BuildDate { get; set; }
    }

    public class ApplicationDescription
    {
        public string ApplicationUri { get; set; }
    }

    public class SessionDiagnosticsDataType
    {
        public string SessionName { get; set; }
        public ApplicationDescription ClientDescription { get; set; } = new ApplicationDescription();
    }

    /// <summary>A client session: made on a secure channel, with the client certificate and, once activated, a user identity.</summary>
    public class Session
    {
        /// <summary>
        /// Sessions in this stub carry no timeout and never expire, whereas the SDK closes a
        /// session whose client stays silent past its negotiated timeout.
        /// </summary>
        internal Session(string secureChannelId, X509Certificate2 clientCertificate, string clientApplicationUri, string sessionName)
        {
            Id = new NodeId(Guid.NewGuid().ToString(), 1);
            AuthenticationToken = new NodeId(Guid.NewGuid().ToString(), 0);
            SecureChannelId = secureChannelId;
            ClientCertificate = clientCertificate;
            SessionDiagnostics = new SessionDiagnosticsDataType { SessionName = sessionName };
            SessionDiagnostics.ClientDescription.ApplicationUri = clientApplicationUri;
        }

        public NodeId Id { get; private set; }
        public NodeId AuthenticationToken { get; private set; }
        public string SecureChannelId { get; private set; }
        public X509Certificate2 ClientCertificate { get; private set; }
        public SessionDiagnosticsDataType SessionDiagnostics { get; private set; }
        public IUserIdentity Identity { get; internal set; }
        public bool Activated { get; internal set; }
    }

    public class ImpersonateEventArgs : EventArgs
    {
        public ImpersonateEventArgs(UserIdentityToken newIdentity, UserTokenPolicy userTokenPolicy)
        {
            NewIdentity = newIdentity;
            UserTokenPolicy = userTokenPolicy;
        }

        public UserIdentityToken NewIdentity { get; private set; }
        public UserTokenPolicy UserTokenPolicy { get; private set; }
        public IUserIdentity Identity { get; set; }
        public ServiceResult IdentityValidationError { get; set; }
    }

    public delegate void ImpersonateEventHandler(Session session, ImpersonateEventArgs args);

    /// <summary>Keeps the sessions and lets the application decide each session's user identity.</summary>
    public class SessionManager
    {
        private readonly List<Session> m_sessions = new List<Session>();

        public event ImpersonateEventHandler ImpersonateUser;

        public IList<Session> GetSessions()
        {
            lock (m_sessions) return m_sessions.ToList();
        }

        internal Session CreateSession(string secureChannelId, X509Certificate2 clientCertificate, string clientApplicationUri, string sessionName)
        {
            var session = new Session(secureChannelId, clientCertificate, clientApplicationUri, sessionName);
            lock (m_sessions) m_sessions.Add(session);
            return session;
        }

        internal Session Find(NodeId authenticationToken)
        {
            lock (m_sessions) return m_sessions.FirstOrDefault(s => s.AuthenticationToken == authenticationToken);
        }

        /// <summary>Hands the token to the ImpersonateUser handlers; a validation error they set is thrown.</summary>
        internal void ActivateSession(Session session, UserIdentityToken token, UserTokenPolicy policy)
        {
            // No client signature, nonce or software certificate is checked before the handlers
            // run, whereas the SDK's activation verifies the client signature on secured channels
            // before raising ImpersonateUser.
            var args = new ImpersonateEventArgs(token, policy);
            ImpersonateEventHandler handler = ImpersonateUser;
            if (handler != null)
            {
                handler(session, args);
            }
            if (ServiceResult.IsBad(args.IdentityValidationError))
            {
                throw new ServiceResultException(args.IdentityValidationError);
            }
            session.Identity = args.Identity ?? IdentityFor(token);
            session.Activated = true;
        }

        internal void CloseSession(Session session)
        {
            lock (m_sessions) m_sessions.Remove(session);
        }

        internal void CloseChannel(string secureChannelId)
        {
            // In this stub, the sessions of a closed channel are dropped at once. In the SDK a
            // session outlives its secure channel until it times out, so a client can activate it
            // again on a new channel.
            lock (m_sessions) m_sessions.RemoveAll(s => s.SecureChannelId == secureChannelId);
        }

        private static IUserIdentity IdentityFor(UserIdentityToken token)
        {
            if (token is UserNameIdentityToken) return new UserIdentity((UserNameIdentityToken)token);
            if (token is X509IdentityToken) return new UserIdentity((X509IdentityToken)token);
            return new UserIdentity();
        }
    }

    /// <summary>The session and request a service call runs for.</summary>
    public class OperationContext
    {
        public OperationContext(RequestHeader requestHeader, Session session)
        {
            RequestHeader = requestHeader;
            Session = session;
        }

        public RequestHeader RequestHeader { get; private set; }
        public Session Session { get; private set; }
        public IUserIdentity UserIdentity { get { return Session != null ? Session.Identity : null; } }
    }

    /// <summary>The system context of a server, optionally bound to an operation.</summary>
    public class ServerSystemContext : SystemContext
    {
        public ServerSystemContext(IServerInternal server) : base(server.NamespaceUris) { Server = server; }

        public IServerInternal Server { get; private set; }
        public OperationContext OperationContext { get; private set; }

        public ServerSystemContext Copy(OperationContext context)
        {
            return new ServerSystemContext(Server) { OperationContext = context };
        }
    }

    /// <summary>A node found by a node manager.</summary>
    public class NodeHandle
    {
        public NodeHandle(NodeId nodeId, NodeState node)
        {
            NodeId = nodeId;
            Node = node;
        }

        public NodeId NodeId { get; set; }
        public NodeState Node { get; set; }
        public bool Validated { get; set; }
    }
}

// Stand-in for the OPC UA .NET SDK (Opc.Ua.Client): a session made from a client's application configuration (its
// certificate, the server certificate checked by its validator), the browse, call and node-cache services in the
// forms an SDK client calls them, endpoint selection and the reconnect handler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Opc.Ua.Client
{
    public partial class Session
    {
        /// <summary>Reference types that are not hierarchical (NonHierarchicalReferences and its subtypes).</summary>
        private static readonly uint[] s_nonHierarchicalReferences = { 32, 37, 38, 39, 40, 41 };

        private ApplicationConfiguration m_configuration;
        private ConfiguredEndpoint m_endpoint;
        private IUserIdentity m_identity;
        private NodeCache m_nodeCache;

        /// <summary>The nodes of the server this session has looked up.</summary>
        public NodeCache NodeCache
        {
            get { return m_nodeCache ?? (m_nodeCache = new NodeCache(this)); }
        }

        /// <summary>
        /// Connects to the endpoint with the application certificate of the configuration; the server certificate must
        /// pass the configuration's certificate validator before the session is activated with the identity.
        /// </summary>
        public static async Task<Session> Create(ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, bool updateBeforeConnect, bool checkDomain, string sessionName, uint sessionTimeout, IUserIdentity identity, IList<string> preferredLocales)
        {
            X509Certificate2 clientCertificate = await configuration.SecurityConfiguration.ApplicationCertificate.Find(true);
            Session session = await Create(endpoint.Description.EndpointUrl, clientCertificate, configuration.ApplicationUri, sessionName, identity, configuration.CertificateValidator);
            session.m_configuration = configuration;
            session.m_endpoint = endpoint;
            session.m_identity = identity;
            return session;
        }

        /// <summary>A new session to the same endpoint, with the same configuration, name and identity.</summary>
        internal static Task<Session> Recreate(Session template)
        {
            return Create(template.m_configuration, template.m_endpoint, false, false, template.SessionName, 0, template.m_identity, null);
        }

        /// <summary>
        /// Browses the nodes, keeping the references in the direction asked for; with HierarchicalReferences as the
        /// reference type, non-hierarchical references (type definitions, modelling rules) are left out.
        /// </summary>
        public ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint maxResultsToReturn, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = Browse(nodesToBrowse);
            diagnosticInfos = new DiagnosticInfoCollection();
            for (int ii = 0; ii < results.Count && ii < nodesToBrowse.Count; ii++)
            {
                BrowseDescription description = nodesToBrowse[ii];
                var kept = results[ii].References.Where(r =>
                    (description.BrowseDirection == BrowseDirection.Both || r.IsForward == (description.BrowseDirection == BrowseDirection.Forward))
                    && (description.ReferenceTypeId != ReferenceTypeIds.HierarchicalReferences || !IsNonHierarchical(r.ReferenceTypeId))).ToList();
                results[ii].References = new ReferenceDescriptionCollection();
                results[ii].References.AddRange(kept);
            }
            return new ResponseHeader();
        }

        /// <summary>The server returns every reference at once, so no continuation point is ever valid.</summary>
        public ResponseHeader BrowseNext(RequestHeader requestHeader, bool releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new BrowseResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            foreach (byte[] unused in continuationPoints)
            {
                results.Add(new BrowseResult { StatusCode = StatusCodes.BadContinuationPointInvalid });
            }
            return new ResponseHeader();
        }

        /// <summary>Calls the methods on a worker thread.</summary>
        public Task<CallResponse> CallAsync(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                CallMethodResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                ResponseHeader header = Call(requestHeader, methodsToCall, out results, out diagnosticInfos);
                return new CallResponse { ResponseHeader = header, Results = results, DiagnosticInfos = diagnosticInfos };
            }, ct);
        }

        private static bool IsNonHierarchical(NodeId referenceTypeId)
        {
            return referenceTypeId != null && referenceTypeId.NamespaceIndex == 0 && referenceTypeId.IsNumeric && s_nonHierarchicalReferences.Contains((uint)referenceTypeId.Identifier);
        }
    }

    /// <summary>A node as the node cache knows it.</summary>
    public interface INode
    {
        ExpandedNodeId NodeId { get; }
        QualifiedName BrowseName { get; }
    }

    /// <summary>The nodes a session has looked up: each is read from the server once (its browse name) and kept.</summary>
    public class NodeCache
    {
        private readonly Session m_session;
        private readonly Dictionary<NodeId, INode> m_nodes = new Dictionary<NodeId, INode>();

        public NodeCache(Session session)
        {
            m_session = session;
        }

        /// <summary>The node, or null when the id is null or the server does not know it.</summary>
        public INode Find(ExpandedNodeId nodeId)
        {
            NodeId id = ExpandedNodeId.ToNodeId(nodeId, m_session.NamespaceUris);
            if (id == null) return null;
            lock (m_nodes)
            {
                INode known;
                if (m_nodes.TryGetValue(id, out known)) return known;
            }
            DataValueCollection values;
            DiagnosticInfoCollection diagnosticInfos;
            m_session.Read(null, 0, TimestampsToReturn.Both, new ReadValueIdCollection { new ReadValueId { NodeId = id, AttributeId = Attributes.BrowseName } }, out values, out diagnosticInfos);
            string browseName = values.Count > 0 && StatusCode.IsGood(values[0].StatusCode) ? values[0].Value as string : null;
            if (browseName == null) return null;
            INode node = new CachedNode(id, QualifiedName.Parse(browseName));
            lock (m_nodes) m_nodes[id] = node;
            return node;
        }

        private sealed class CachedNode : INode
        {
            public CachedNode(ExpandedNodeId nodeId, QualifiedName browseName)
            {
                NodeId = nodeId;
                BrowseName = browseName;
            }

            public ExpandedNodeId NodeId { get; private set; }
            public QualifiedName BrowseName { get; private set; }
        }
    }

    /// <summary>Helpers a client uses to reach a server.</summary>
    public static class CoreClientUtils
    {
        /// <summary>
        /// The endpoint of the URL, with the strongest security when useSecurity is set (the stand-in transport has no
        /// discovery service: the server's certificate comes with the session).
        /// </summary>
        public static EndpointDescription SelectEndpoint(ApplicationConfiguration application, string discoveryUrl, bool useSecurity, int operationTimeout)
        {
            return new EndpointDescription
            {
                EndpointUrl = discoveryUrl,
                SecurityMode = useSecurity ? MessageSecurityMode.SignAndEncrypt : MessageSecurityMode.None,
                SecurityPolicyUri = useSecurity ? SecurityPolicies.Aes256_Sha256_RsaPss : SecurityPolicies.None
            };
        }
    }

    /// <summary>Session calls kept in their older forms.</summary>
    public static class SessionObsolete
    {
        /// <summary>Closes the session on the server and the connection.</summary>
        public static StatusCode Close(ISession session, int timeout)
        {
            Session client = session as Session;
            if (client != null) client.Close();
            return StatusCodes.Good;
        }
    }

    /// <summary>
    /// Makes a new session when the connection to the server was lost: tries every period (doubled after each failure
    /// up to the maximum) until a session is created, then calls back with it in Session.
    /// </summary>
    public class SessionReconnectHandler : IDisposable
    {
        public enum ReconnectState
        {
            Ready = 0,
            Triggered = 1,
            Reconnecting = 2
        }

        private readonly object m_lock = new object();
        private readonly int m_maxReconnectPeriod;
        private Timer m_timer;
        private Session m_template;
        private EventHandler m_callback;
        private int m_period;

        public SessionReconnectHandler(bool reconnectAbort, int maxReconnectPeriod)
        {
            m_maxReconnectPeriod = maxReconnectPeriod;
        }

        /// <summary>The new session, once the reconnect succeeded.</summary>
        public ISession Session { get; private set; }

        public ReconnectState BeginReconnect(ISession session, int reconnectPeriod, EventHandler callback)
        {
            lock (m_lock)
            {
                if (m_timer != null) return ReconnectState.Reconnecting;
                m_template = (Session)session;
                m_callback = callback;
                m_period = Math.Max(reconnectPeriod, 100);
                m_timer = new Timer(OnReconnect, null, m_period, Timeout.Infinite);
                return ReconnectState.Triggered;
            }
        }

        public void CancelReconnect()
        {
            lock (m_lock)
            {
                if (m_timer != null) m_timer.Dispose();
                m_timer = null;
            }
        }

        public void Dispose()
        {
            CancelReconnect();
        }

        private void OnReconnect(object state)
        {
            Session created = null;
            try
            {
                created = Opc.Ua.Client.Session.Recreate(m_template).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Utils.Trace("Reconnect to {0} failed: {1}", m_template.EndpointUrl, e.Message);
            }
            EventHandler callback;
            lock (m_lock)
            {
                if (m_timer == null)
                {
                    if (created != null) created.Dispose();
                    return;
                }
                if (created == null)
                {
                    if (m_maxReconnectPeriod > 0) m_period = Math.Min(m_period * 2, Math.Max(m_maxReconnectPeriod, m_period));
                    m_timer.Change(m_period, Timeout.Infinite);
                    return;
                }
                m_timer.Dispose();
                m_timer = null;
                Session = created;
                callback = m_callback;
            }
            if (callback != null) callback(this, EventArgs.Empty);
        }
    }
}

/*
 * Holds one OPC UA client session and runs the program's requests over it. Certificates builds the
 * client application configuration and its certificate, Connect opens a session with that
 * certificate, and the read, call and browse methods then go through the session kept in a
 * lock-guarded field. Every use of the session takes a snapshot through GetSession, so Disconnect
 * can swap the field to null while a call already under way keeps the session it took. The browse
 * walks the address space depth first and in the same pass rebuilds the device map that
 * GetCommunicationDevices returns. Certificates is expected before Connect; without it no client
 * certificate is found.
 */
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using Opc.Ua;
    using Opc.Ua.Client;
    using Opc.Ua.Configuration;
    using Velledex.CCS.Common.Logging.Interfaces;

    /// <summary>
    /// An OpcUaClient over one OPC UA session. The browse walks the server objects below the Objects folder along
    /// their forward HasComponent and Organizes references (not properties such as OutputArguments); objects whose
    /// type is the ServerCommunicationDeviceType are the communication devices.
    /// </summary>
    public class OpcUaSessionClient : OpcUaClient
    {
        private const string ApplicationName = "Velledex GPE OPC-UA Client";
        private const string ApplicationUri = "urn:Velledex:UANETStandard:GpeClient";
        private const string SubjectName = "CN=GpeClient, O=Velledex";
        private const string SessionName = "Velledex GPE OPC-UA Client Session";
        private const string CommunicationDeviceTypeName = "ServerCommunicationDeviceType";
        private const string LogCategory = "OPC-UA Client";

        private readonly ILogger logger;
        /// <summary>
        /// Guards only the session field; the session's own service calls run outside it.
        /// </summary>
        private readonly object sessionLock = new object();
        /// <summary>
        /// Set by Certificates and null until then; Connect reads the client certificate from its
        /// configuration.
        /// </summary>
        private ApplicationInstance application;
        /// <summary>
        /// Null while disconnected. Written only under sessionLock, and readers take a snapshot
        /// through GetSession.
        /// </summary>
        private Session session;
        /// <summary>
        /// Replaced whole at the end of each complete browse and never changed in place, so readers
        /// see either the old map or the new one.
        /// </summary>
        private Dictionary<string, ExpandedNodeId> communicationDevices = new Dictionary<string, ExpandedNodeId>();

        public OpcUaSessionClient(ILogger logger)
        {
            this.logger = logger;
        }

        public override void Certificates(string certificateDir)
        {
            // Four stores sit side by side under a Certificates folder: a certificateDir of
            // C:\Data gives C:\Data\Certificates\own for the client's own certificate, with
            // trusted, issuer and rejected beside it.
            string stores = Path.Combine(certificateDir, "Certificates");
            var configuration = new ApplicationConfiguration
            {
                ApplicationName = ApplicationName,
                ApplicationUri = ApplicationUri,
                ApplicationType = ApplicationType.Client
            };
            configuration.SecurityConfiguration.ApplicationCertificate = new CertificateIdentifier { StorePath = Path.Combine(stores, "own"), SubjectName = SubjectName };
            configuration.SecurityConfiguration.TrustedPeerCertificates = new CertificateTrustList { StorePath = Path.Combine(stores, "trusted") };
            configuration.SecurityConfiguration.TrustedIssuerCertificates = new CertificateTrustList { StorePath = Path.Combine(stores, "issuer") };
            configuration.SecurityConfiguration.RejectedCertificateStore = new CertificateStoreIdentifier { StorePath = Path.Combine(stores, "rejected") };
            this.application = new ApplicationInstance { ApplicationType = ApplicationType.Client, ApplicationConfiguration = configuration };
            // Blocks until the SDK has checked the application certificate, creating one if it is
            // missing, with a minimum key size of 1024 bits and a 12-month lifetime; GetResult
            // rethrows the task's own exception rather than an AggregateException.
            this.application.CheckApplicationInstanceCertificate(true, 1024, 12).GetAwaiter().GetResult();
        }

        public override bool Connect(string endpointUrl)
        {
            this.logger?.Log(new FdiCommLogEntry("OpcUaSessionClient::Connect(): (+) " + endpointUrl, LogCategory, TraceEventType.Information));
            try
            {
                // Any previous session is closed first, so a failed connect leaves the client with
                // no session rather than the old one.
                this.Disconnect();
                // Find(true) asks for the certificate together with its private key; when
                // Certificates has not run, the conditional access leaves the certificate null.
                X509Certificate2 certificate = this.application?.ApplicationConfiguration.SecurityConfiguration.ApplicationCertificate.Find(true).GetAwaiter().GetResult();
                Session created = Session.Create(endpointUrl, certificate, ApplicationUri, SessionName, null).GetAwaiter().GetResult();
                // Subscribed before the session is published and removed again in Disconnect
                // before Close, so a closing session stops reporting keep-alives.
                created.KeepAlive += this.OnKeepAlive;
                lock (this.sessionLock)
                {
                    this.session = created;
                }
            }
            catch (Exception e)
            {
                // Failures are logged with the exception attached and reported as false, never
                // thrown.
                var entry = new FdiCommLogEntry("OpcUaSessionClient::Connect(): (-) ERROR - " + e.Message, LogCategory, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                this.logger?.Log(entry);
                return false;
            }

            this.logger?.Log(new FdiCommLogEntry("OpcUaSessionClient::Connect(): (-)", LogCategory, TraceEventType.Information));
            return true;
        }

        public override Session GetSession()
        {
            lock (this.sessionLock)
            {
                return this.session;
            }
        }

        public override List<ReferenceDescription> BrowseServerNodeReferences()
        {
            var result = new List<ReferenceDescription>();
            var devices = new Dictionary<string, ExpandedNodeId>();
            // One snapshot serves the whole walk, even if Disconnect runs meanwhile.
            Session current = this.GetSession();
            if (current == null)
            {
                this.logger?.Log(new FdiCommLogEntry("OpcUaSessionClient::BrowseServerNodeReferences(): ERROR - no session", LogCategory, TraceEventType.Error));
                // Without a session the result is empty and the device map from the last browse is
                // kept.
                return result;
            }

            // Only Object nodes directly under the Objects folder start a walk. Each is added
            // before its descendants, so the list comes out in depth-first pre-order.
            foreach (ReferenceDescription server in Children(current, ObjectIds.ObjectsFolder).Where(r => r.NodeClass == NodeClass.Object))
            {
                result.Add(server);
                this.AddChildren(current, server, result, devices);
            }

            // Published only after the whole walk succeeds; an exception from a browse or read
            // leaves the earlier map in place.
            this.communicationDevices = devices;
            return result;
        }

        public override Dictionary<string, ExpandedNodeId> GetCommunicationDevices()
        {
            // Returns the map itself, not a copy; the next browse swaps in a new map rather than
            // changing this one.
            return this.communicationDevices;
        }

        public override void CallMethod(NodeId objectId, NodeId methodId, VariantCollection inputArguments, ref CallMethodResultCollection results)
        {
            DiagnosticInfoCollection diagnostics;
            // RequireSession throws a ServiceResultException with BadSessionIdInvalid when
            // disconnected; the diagnostics are discarded.
            this.RequireSession().Call(null, Request(objectId, methodId, inputArguments), out results, out diagnostics);
        }

        public override void BeginCallMethod(NodeId objectId, NodeId methodId, VariantCollection inputArguments, object callIdentifier)
        {
            // The session is taken before the task starts, so a missing session throws to the
            // caller instead of reaching the completion handler.
            Session current = this.RequireSession();
            Task.Run(() =>
            {
                StatusCode status;
                var outputs = new List<object>();
                try
                {
                    CallMethodResultCollection results;
                    DiagnosticInfoCollection diagnostics;
                    current.Call(null, Request(objectId, methodId, inputArguments), out results, out diagnostics);
                    // Only the first result is read, because the request holds exactly one method
                    // call.
                    status = results[0].StatusCode;
                    outputs.AddRange(results[0].OutputArguments.Select(v => v.Value));
                }
                catch (Exception e)
                {
                    // A service fault keeps its own status code; any other exception becomes
                    // BadUnexpectedError, and the outputs stay empty.
                    status = e is ServiceResultException ? new StatusCode(((ServiceResultException)e).StatusCode) : new StatusCode(StatusCodes.BadUnexpectedError);
                    this.logger?.Log(new FdiCommLogEntry("OpcUaSessionClient::BeginCallMethod(): ERROR - " + e.Message, LogCategory, TraceEventType.Error));
                }

                try
                {
                    // Runs exactly once per call on the pool thread, whether the call succeeded or
                    // failed; its exceptions are logged so none escape the task.
                    this.OnMethodCallCompleted(current, new CallCompletedEventArgs(callIdentifier, status, outputs));
                }
                catch (Exception e)
                {
                    this.logger?.Log(new FdiCommLogEntry("OpcUaSessionClient::BeginCallMethod(): ERROR - completion handler: " + e.Message, LogCategory, TraceEventType.Error));
                }
            });
        }

        public override DataValueCollection ReadValues(ReadValueIdCollection nodesToRead)
        {
            DataValueCollection values;
            DiagnosticInfoCollection diagnostics;
            // A max age of 0 asks the server for current values rather than cached ones, and both
            // source and server timestamps come back.
            this.RequireSession().Read(null, 0, TimestampsToReturn.Both, nodesToRead, out values, out diagnostics);
            return values;
        }

        public override void Disconnect()
        {
            Session closing;
            // The field is cleared under the lock, but the session is closed outside it, so other
            // threads are not held up by the network round trip.
            lock (this.sessionLock)
            {
                closing = this.session;
                this.session = null;
            }

            // A second Disconnect finds null and does nothing.
            if (closing != null)
            {
                closing.KeepAlive -= this.OnKeepAlive;
                closing.Close();
            }
        }

        private void OnKeepAlive(ISession sender, KeepAliveEventArgs e)
        {
            this.OnSessionKeepAlive(sender, e);
        }

        private Session RequireSession()
        {
            Session current = this.GetSession();
            if (current == null)
            {
                throw new ServiceResultException(StatusCodes.BadSessionIdInvalid, "The client has no session.");
            }

            return current;
        }

        private static CallMethodRequestCollection Request(NodeId objectId, NodeId methodId, VariantCollection inputArguments)
        {
            // A null argument list goes out as an empty collection.
            return new CallMethodRequestCollection { new CallMethodRequest { ObjectId = objectId, MethodId = methodId, InputArguments = inputArguments ?? new VariantCollection() } };
        }

        /// <summary>The forward HasComponent and Organizes references of a node to nodes of the server's own namespaces.</summary>
        private static IEnumerable<ReferenceDescription> Children(Session current, NodeId nodeId)
        {
            // The description sets only the node id; the single result comes back at index 0.
            BrowseResult browsed = current.Browse(new BrowseDescriptionCollection { new BrowseDescription { NodeId = nodeId } })[0];
            // The namespace index checked is that of the local node id; index 0 is the standard
            // namespace defined by OPC UA itself.
            return browsed.References.Where(r => r.IsForward
                && (r.ReferenceTypeId == ReferenceTypeIds.HasComponent || r.ReferenceTypeId == ReferenceTypeIds.Organizes)
                && r.NodeId != null && r.NodeId.InnerNodeId.NamespaceIndex > 0);
        }

        private void AddChildren(Session current, ReferenceDescription parent, List<ReferenceDescription> result, Dictionary<string, ExpandedNodeId> devices)
        {
            // The reference's expanded id is turned back into a node id with the session's
            // namespace table before it is browsed.
            foreach (ReferenceDescription child in Children(current, ExpandedNodeId.ToNodeId(parent.NodeId, current.NamespaceUris)))
            {
                result.Add(child);
                // Variables, methods and other non-object children are listed, but they are
                // neither checked for a type nor walked into.
                if (child.NodeClass != NodeClass.Object)
                {
                    continue;
                }

                // Reading the type's browse name costs one extra request per object. Its text may
                // carry a namespace prefix, so the match is on the end. A device is still walked
                // into below.
                if (child.TypeDefinition != null && TypeName(current, child.TypeDefinition).EndsWith(CommunicationDeviceTypeName, StringComparison.Ordinal))
                {
                    // Keyed by browse name: of two devices with the same name, only the one found
                    // last is kept.
                    devices[child.BrowseName.Name] = child.NodeId;
                }

                this.AddChildren(current, child, result, devices);
            }
        }

        private static string TypeName(Session current, ExpandedNodeId typeId)
        {
            DataValueCollection values;
            DiagnosticInfoCollection diagnostics;
            current.Read(null, 0, TimestampsToReturn.Both, new ReadValueIdCollection { new ReadValueId { NodeId = ExpandedNodeId.ToNodeId(typeId, current.NamespaceUris), AttributeId = Attributes.BrowseName } }, out values, out diagnostics);
            // The value read is the type's qualified name, turned into text.
            return Convert.ToString(values[0].Value) ?? string.Empty;
        }
    }
}

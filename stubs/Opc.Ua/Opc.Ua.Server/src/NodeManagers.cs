// Stand-in for the OPC UA .NET SDK (Opc.Ua.Server): node managers holding the in-memory address space, and the
// master node manager that hands each request to them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    public interface INodeManager
    {
        IEnumerable<string> NamespaceUris { get; }
        void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences);
        void DeleteAddressSpace();
        object GetManagerHandle(NodeId nodeId);
        void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors);
        void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors);
        void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results, IList<ServiceResult> errors);
    }

    /// <summary>A node manager whose nodes are node states kept in memory (PredefinedNodes).</summary>
    public class CustomNodeManager2 : INodeManager, IDisposable
    {
        private readonly NodeIdDictionary<NodeState> m_predefinedNodes = new NodeIdDictionary<NodeState>();
        private IEnumerable<string> m_namespaceUris = new string[0];

        protected CustomNodeManager2(IServerInternal server, params string[] namespaceUris)
        {
            Server = server;
            SystemContext = server.DefaultSystemContext.Copy(null);
            if (namespaceUris != null && namespaceUris.Length > 0) NamespaceUris = namespaceUris;
        }

        public IServerInternal Server { get; private set; }
        public ServerSystemContext SystemContext { get; private set; }
        public object Lock { get; } = new object();

        /// <summary>The namespaces of the manager; each is added to the server's namespace table.</summary>
        public IEnumerable<string> NamespaceUris
        {
            get { return m_namespaceUris; }
            set
            {
                m_namespaceUris = (value ?? new string[0]).ToList();
                foreach (string uri in m_namespaceUris) Server.NamespaceUris.GetIndexOrAppend(uri);
            }
        }

        protected NodeIdDictionary<NodeState> PredefinedNodes { get { return m_predefinedNodes; } }

        /// <summary>The nodes of the manager, for browsing.</summary>
        internal IList<NodeState> Nodes { get { lock (Lock) return m_predefinedNodes.Values.ToList(); } }

        /// <summary>Loads the predefined nodes; their inverse references to nodes of other managers are reported back.</summary>
        public virtual void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            NodeStateCollection nodes = LoadPredefinedNodes(SystemContext);
            lock (Lock)
            {
                foreach (NodeState node in nodes) AddPredefinedNode(SystemContext, node);
            }
            foreach (NodeState node in nodes)
            {
                foreach (IReference reference in node.References.Where(r => r.IsInverse))
                {
                    NodeId target = ExpandedNodeId.ToNodeId(reference.TargetId, Server.NamespaceUris);
                    if (target == null || m_predefinedNodes.ContainsKey(target)) continue;
                    IList<IReference> list;
                    if (!externalReferences.TryGetValue(target, out list)) externalReferences[target] = list = new List<IReference>();
                    list.Add(new NodeStateReference(reference.ReferenceTypeId, false, node.NodeId));
                }
            }
        }

        public virtual void DeleteAddressSpace()
        {
            lock (Lock) m_predefinedNodes.Clear();
        }

        protected virtual NodeStateCollection LoadPredefinedNodes(ISystemContext context)
        {
            return new NodeStateCollection();
        }

        /// <summary>Adds a node and its children to the manager.</summary>
        protected void AddPredefinedNode(ISystemContext context, NodeState node)
        {
            lock (Lock)
            {
                m_predefinedNodes[node.NodeId] = node;
                foreach (BaseInstanceState child in node.Children) AddPredefinedNode(context, child);
            }
        }

        protected NodeState FindPredefinedNode(NodeId nodeId, Type expectedType)
        {
            NodeState node;
            lock (Lock)
            {
                if (nodeId == null || !m_predefinedNodes.TryGetValue(nodeId, out node)) return null;
            }
            return expectedType == null || expectedType.IsInstanceOfType(node) ? node : null;
        }

        public object GetManagerHandle(NodeId nodeId)
        {
            return FindPredefinedNode(nodeId, null);
        }

        protected NodeState GetManagerHandle(ServerSystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {
            NodeState node;
            if (nodeId == null) return null;
            if (cache != null && cache.TryGetValue(nodeId, out node)) return node;
            node = FindPredefinedNode(nodeId, null);
            if (node != null && cache != null) cache[nodeId] = node;
            return node;
        }

        /// <summary>A node that needs validation is valid while it is still in the address space.</summary>
        protected bool ValidateNode(ServerSystemContext context, NodeState node)
        {
            return node != null && (!node.ValidationRequired || FindPredefinedNode(node.NodeId, null) == node);
        }

        /// <summary>Reads the attributes of the nodes of this manager; other entries are left for other managers.</summary>
        public virtual void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors)
        {
            for (int ii = 0; ii < nodesToRead.Count; ii++)
            {
                if (values[ii] != null) continue;
                NodeState node = FindPredefinedNode(nodesToRead[ii].NodeId, null);
                if (node == null) continue;
                object value;
                // The IndexRange and DataEncoding of the request are ignored here; the SDK's Read
                // applies them to the value it returns.
                ServiceResult result = node.ReadAttribute(SystemContext, nodesToRead[ii].AttributeId, out value);
                values[ii] = new DataValue(value, result.StatusCode, DateTime.UtcNow);
                errors[ii] = result;
            }
        }

        /// <summary>Writes the attributes of the nodes of this manager.</summary>
        public virtual void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            for (int ii = 0; ii < nodesToWrite.Count; ii++)
            {
                WriteValue nodeToWrite = nodesToWrite[ii];
                if (nodeToWrite.Processed) continue;
                NodeState node = FindPredefinedNode(nodeToWrite.NodeId, null);
                if (node == null) continue;
                nodeToWrite.Processed = true;
                errors[ii] = node.WriteAttribute(SystemContext, nodeToWrite.AttributeId, nodeToWrite.ParsedIndexRange, nodeToWrite.Value);
            }
        }

        /// <summary>Calls methods on the objects of this manager.</summary>
        public virtual void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results, IList<ServiceResult> errors)
        {
            ServerSystemContext systemContext = SystemContext.Copy(context);
            for (int ii = 0; ii < methodsToCall.Count; ii++)
            {
                CallMethodRequest methodToCall = methodsToCall[ii];
                if (methodToCall.Processed) continue;
                NodeState source = FindPredefinedNode(methodToCall.ObjectId, null);
                if (source == null) continue;
                methodToCall.Processed = true;
                MethodState method = source.FindMethod(systemContext, methodToCall.MethodId) ?? FindPredefinedNode(methodToCall.MethodId, typeof(MethodState)) as MethodState;
                if (method == null)
                {
                    errors[ii] = StatusCodes.BadMethodInvalid;
                    continue;
                }
                results[ii] = new CallMethodResult();
                errors[ii] = Call(systemContext, methodToCall, source, method, results[ii]);
            }
        }

        /// <summary>Runs the method's handler with the input arguments and returns its outputs.</summary>
        protected virtual ServiceResult Call(ISystemContext context, CallMethodRequest methodToCall, NodeState source, MethodState method, CallMethodResult result)
        {
            var outputs = new List<object>();
            // Input values reach the handler unchecked here, and InputArgumentResults stays empty;
            // the SDK's MethodState.Call first checks the count and types of the arguments and
            // reports a result for each one.
            ServiceResult callResult = method.Call(context, methodToCall.InputArguments.Select(v => v.Value).ToList(), outputs);
            foreach (object output in outputs) result.OutputArguments.Add(new Variant(output));
            return callResult;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>Holds the nodes of namespace 0 (Root, Objects) and the nodes other managers import into it.</summary>
    public class CoreNodeManager : CustomNodeManager2
    {
        public CoreNodeManager(IServerInternal server) : base(server) { }

        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            // Only Root and Objects are built here; the SDK's core node manager loads the full
            // standard namespace 0, with the Types, Views and Server nodes.
            var root = new FolderState(null) { NodeId = ObjectIds.RootFolder, BrowseName = new QualifiedName("Root"), DisplayName = "Root" };
            var objects = new FolderState(root) { NodeId = ObjectIds.ObjectsFolder, BrowseName = new QualifiedName("Objects"), DisplayName = "Objects", ReferenceTypeId = ReferenceTypeIds.Organizes };
            root.AddChild(objects);
            AddPredefinedNode(SystemContext, root);
        }

        /// <summary>
        /// Reads the Server object's namespace array and server state (what a client session reads when it connects and
        /// for its keep-alive) from the server itself; other nodes as the base does.
        /// </summary>
        public override void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors)
        {
            for (int ii = 0; ii < nodesToRead.Count; ii++)
            {
                if (values[ii] != null || nodesToRead[ii].AttributeId != Attributes.Value) continue;
                if (nodesToRead[ii].NodeId == VariableIds.Server_ServerStatus_State)
                {
                    values[ii] = new DataValue((int)Server.CurrentState, StatusCodes.Good, DateTime.UtcNow);
                }
                else if (nodesToRead[ii].NodeId == VariableIds.Server_NamespaceArray)
                {
                    values[ii] = new DataValue(Server.NamespaceUris.ToArray(), StatusCodes.Good, DateTime.UtcNow);
                }
            }
            base.Read(context, maxAge, nodesToRead, values, errors);
        }

        /// <summary>Adds nodes of another manager to this one, so they are found through the core as well.</summary>
        public void ImportNodes(ISystemContext context, IEnumerable<NodeState> nodes)
        {
            lock (Lock)
            {
                foreach (NodeState node in nodes.ToList())
                {
                    if (FindPredefinedNode(node.NodeId, null) == null) PredefinedNodes[node.NodeId] = node;
                }
            }
        }

        internal void AddReferences(IDictionary<NodeId, IList<IReference>> references)
        {
            foreach (KeyValuePair<NodeId, IList<IReference>> entry in references)
            {
                NodeState node = FindPredefinedNode(entry.Key, null);
                if (node == null) continue;
                foreach (IReference reference in entry.Value) node.AddReference(reference.ReferenceTypeId, reference.IsInverse, reference.TargetId);
            }
        }
    }

    /// <summary>Hands each request to the node managers, then to the core node manager for what is left.</summary>
    public class MasterNodeManager : IDisposable
    {
        private readonly IServerInternal m_server;
        private readonly List<INodeManager> m_nodeManagers;

        public MasterNodeManager(IServerInternal server, ApplicationConfiguration configuration, string dynamicNamespaceUri, params INodeManager[] additionalManagers)
        {
            m_server = server;
            m_nodeManagers = (additionalManagers ?? new INodeManager[0]).Where(m => m != null).ToList();
            m_nodeManagers.Add(server.CoreNodeManager);
            if (!string.IsNullOrEmpty(dynamicNamespaceUri)) server.NamespaceUris.GetIndexOrAppend(dynamicNamespaceUri);
        }

        public IList<INodeManager> NodeManagers { get { return m_nodeManagers.ToList(); } }

        public virtual void Startup()
        {
            var externalReferences = new Dictionary<NodeId, IList<IReference>>();
            m_server.CoreNodeManager.CreateAddressSpace(externalReferences);
            foreach (INodeManager manager in m_nodeManagers.Where(m => m != m_server.CoreNodeManager))
            {
                manager.CreateAddressSpace(externalReferences);
            }
            m_server.CoreNodeManager.AddReferences(externalReferences);
        }

        public virtual void Shutdown()
        {
            foreach (INodeManager manager in m_nodeManagers) manager.DeleteAddressSpace();
        }

        public void Dispose()
        {
            foreach (INodeManager manager in m_nodeManagers) Utils.SilentDispose(manager);
        }

        public virtual void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, out DataValueCollection values, out DiagnosticInfoCollection diagnosticInfos)
        {
            values = new DataValueCollection();
            // In this stub diagnosticInfos is always left empty, even when the request asks for
            // diagnostics; the SDK fills it then.
            diagnosticInfos = new DiagnosticInfoCollection();
            var errors = new List<ServiceResult>();
            foreach (ReadValueId unused in nodesToRead)
            {
                values.Add(null);
                errors.Add(null);
            }
            foreach (INodeManager manager in m_nodeManagers) manager.Read(context, maxAge, nodesToRead, values, errors);
            for (int ii = 0; ii < values.Count; ii++)
            {
                if (values[ii] == null) values[ii] = new DataValue(errors[ii] != null ? errors[ii].StatusCode : new StatusCode(StatusCodes.BadNodeIdUnknown));
                else if (errors[ii] != null && ServiceResult.IsBad(errors[ii])) values[ii].StatusCode = errors[ii].StatusCode;
            }
        }

        public virtual void Write(OperationContext context, IList<WriteValue> nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            var errors = nodesToWrite.Select(n => (ServiceResult)null).ToList();
            foreach (INodeManager manager in m_nodeManagers) manager.Write(context, nodesToWrite, errors);
            for (int ii = 0; ii < nodesToWrite.Count; ii++)
            {
                results.Add(errors[ii] != null ? errors[ii].StatusCode : (nodesToWrite[ii].Processed ? new StatusCode(StatusCodes.Good) : new StatusCode(StatusCodes.BadNodeIdUnknown)));
            }
        }

        public virtual void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new CallMethodResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            var errors = methodsToCall.Select(n => (ServiceResult)null).ToList();
            foreach (CallMethodRequest unused in methodsToCall) results.Add(null);
            foreach (INodeManager manager in m_nodeManagers) manager.Call(context, methodsToCall, results, errors);
            for (int ii = 0; ii < methodsToCall.Count; ii++)
            {
                if (results[ii] == null) results[ii] = new CallMethodResult();
                results[ii].StatusCode = errors[ii] != null ? errors[ii].StatusCode : (methodsToCall[ii].Processed ? new StatusCode(StatusCodes.Good) : new StatusCode(StatusCodes.BadNodeIdUnknown));
            }
        }

        /// <summary>Lists the references of a node: its own, its children and parent, and those other nodes hold to it.</summary>
        public virtual BrowseResult Browse(OperationContext context, NodeId nodeId)
        {
            // Every reference is returned in both directions, unfiltered and all at once; the
            // SDK's Browse applies the direction, reference type and class masks of a
            // BrowseDescription and hands out continuation points.
            var result = new BrowseResult();
            NodeState node = Find(nodeId);
            if (node == null)
            {
                result.StatusCode = StatusCodes.BadNodeIdUnknown;
                return result;
            }
            var seen = new HashSet<string>();
            Action<NodeId, bool, NodeId> add = (referenceType, isForward, targetId) =>
            {
                if (targetId == null || !seen.Add(referenceType + "|" + isForward + "|" + targetId)) return;
                NodeState target = Find(targetId);
                result.References.Add(new ReferenceDescription
                {
                    ReferenceTypeId = referenceType,
                    IsForward = isForward,
                    NodeId = targetId,
                    BrowseName = target != null ? target.BrowseName : null,
                    DisplayName = target != null ? target.DisplayName : null,
                    NodeClass = target != null ? target.NodeClass : NodeClass.Unspecified,
                    TypeDefinition = target is BaseInstanceState ? ((BaseInstanceState)target).TypeDefinitionId : null
                });
            };
            foreach (IReference reference in node.References) add(reference.ReferenceTypeId, !reference.IsInverse, ExpandedNodeId.ToNodeId(reference.TargetId, m_server.NamespaceUris));
            foreach (BaseInstanceState child in node.Children) add(child.ReferenceTypeId ?? ReferenceTypeIds.HasComponent, true, child.NodeId);
            BaseInstanceState instance = node as BaseInstanceState;
            if (instance != null && instance.Parent != null) add(instance.ReferenceTypeId ?? ReferenceTypeIds.HasComponent, false, instance.Parent.NodeId);
            foreach (NodeState other in AllNodes())
            {
                foreach (IReference reference in other.References)
                {
                    if (ExpandedNodeId.ToNodeId(reference.TargetId, m_server.NamespaceUris) == nodeId) add(reference.ReferenceTypeId, reference.IsInverse, other.NodeId);
                }
            }
            return result;
        }

        internal NodeState Find(NodeId nodeId)
        {
            foreach (INodeManager manager in m_nodeManagers)
            {
                NodeState node = manager.GetManagerHandle(nodeId) as NodeState;
                if (node != null) return node;
            }
            return null;
        }

        private IEnumerable<NodeState> AllNodes()
        {
            return m_nodeManagers.OfType<CustomNodeManager2>().SelectMany(m => m.Nodes).Distinct();
        }
    }
}

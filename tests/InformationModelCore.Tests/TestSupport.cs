/*
 * Provides the in-memory pieces from which the core tests assemble an address space. These are
 * trivial node subclasses, a user and a recording logger, a device service that answers every
 * device alike, counting node ids, factories that map types to registered constructors, reference
 * providers with fixed children, and table-backed attribute providers. TestModel wires them in the
 * order the builder needs: registry, attribute registry and node factory first, then the
 * ProviderNodeBuilder, and then the builder is set back on the node factory, because the factory
 * and the builder each need the other. Space stays null until Start builds the AddressSpace from
 * the builder and registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

namespace InformationModelCore.Tests
{
    // Small node types of a test address space.
    internal class FolderNode : BaseNode
    {
        public FolderNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }

    /// <summary>
    /// Derives from FolderNode so that it keeps FolderNode's behaviour but can be registered and
    /// told apart by its own type.
    /// </summary>
    internal class DeviceTestNode : FolderNode
    {
        public DeviceTestNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }

    internal class ParameterTestNode : BaseNode
    {
        public ParameterTestNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }

    internal class TestUser : IUserContext
    {
        /// <summary>
        /// Users compare equal only by reference, so each TestUser instance counts as a distinct
        /// user.
        /// </summary>
        public bool IsEqual(IUserContext other) => ReferenceEquals(this, other);
    }

    internal class RecordingLogger : ILogger
    {
        /// <summary>
        /// Public so that tests can inspect what was logged; Log locks on this list so that
        /// concurrent callers do not corrupt it.
        /// </summary>
        public readonly List<LogEntry> Entries = new List<LogEntry>();
        /// <summary>
        /// Accepts every entry, so nothing is filtered out before Log.
        /// </summary>
        public bool ShouldLog(LogEntry entry) => true;
        public void Log(LogEntry entry) { lock (Entries) Entries.Add(entry); }
        /// <summary>
        /// The format and arguments are dropped; only the entry itself is recorded.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Log(entry);
    }

    /// <summary>Every device speaks HART.</summary>
    internal class HartDevices : IDeviceInformationService
    {
        /// <summary>
        /// Every SystemId gets the same successful result and a new protocol object.
        /// </summary>
        public GetProtocolResult GetProtocol(SystemId systemId) =>
            new GetProtocolResult(new Status(null, StatusType.Success, true), new HartProtocol(7));

        /// <summary>
        /// Device type information is not offered; any call throws NotSupportedException.
        /// </summary>
        public GetDeviceTypeInformationResult GetDeviceTypeInformation(SystemId systemId) => throw new NotSupportedException();
    }

    /// <summary>Hands out 1, 2, 3 ... as node ids.</summary>
    internal class CountingNodeIds : IRootNodeIdProvider
    {
        private int next;
        /// <summary>
        /// Interlocked.Increment keeps ids unique across threads; next starts at 0 and is
        /// incremented before use, so the first id is "1", then "2".
        /// </summary>
        public NodeId GetRootNodeId() => new NodeId(System.Threading.Interlocked.Increment(ref next).ToString());
    }

    /// <summary>Builds nodes by type from registered constructors, each with its own provider managers.</summary>
    internal class TestNodeFactory : INodeFactory
    {
        /// <summary>
        /// Maps a node type to a constructor taking node data, builder and address space;
        /// CreateNode always passes null for the address space.
        /// </summary>
        private readonly Dictionary<Type, Func<NodeData, INodeBuilder, IAddressSpace, BaseNode>> handlers = new Dictionary<Type, Func<NodeData, INodeBuilder, IAddressSpace, BaseNode>>();
        private readonly ILogger logger;

        public TestNodeFactory(ILogger logger)
        {
            this.logger = logger;
            // The four node types every test can create; registering any of them again would
            // throw.
            Add<RootNode>((d, b, r, a) => new RootNode(d, b, r, a));
            Add<FolderNode>((d, b, r, a) => new FolderNode(d, b, r, a));
            Add<DeviceTestNode>((d, b, r, a) => new DeviceTestNode(d, b, r, a));
            Add<ParameterTestNode>((d, b, r, a) => new ParameterTestNode(d, b, r, a));
        }

        /// <summary>
        /// Must be set before the first CreateNode, because every node is built with this builder;
        /// TestModel sets it right after constructing the builder.
        /// </summary>
        public INodeBuilder NodeBuilder { get; set; }

        /// <summary>
        /// Adapts a four-argument node constructor into a handler that ignores the address space.
        /// Every created node gets its own new ReferenceProviderManager and an
        /// AttributeProviderManager over the shared logger and HartDevices.
        /// </summary>
        private void Add<T>(Func<NodeData, INodeBuilder, IReferenceProviderManager, IAttributeProviderManager, BaseNode> create) =>
            RegisterHandler(typeof(T), (data, builder, space) => create(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, new HartDevices())));

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a type that is already registered.
        /// </summary>
        public void RegisterHandler(Type type, Func<NodeData, INodeBuilder, IAddressSpace, BaseNode> handler) => handlers.Add(type, handler);

        /// <summary>
        /// An unregistered node type throws KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public BaseNode CreateNode(Type nodeType, NodeData nodeData) => handlers[nodeType](nodeData, NodeBuilder, null);
    }

    internal class TestReferenceProviderFactory : IReferenceProviderFactory
    {
        private readonly Dictionary<Type, Func<IReferenceProvider>> providers = new Dictionary<Type, Func<IReferenceProvider>>();
        /// <summary>
        /// A second registration of the same type throws ArgumentException.
        /// </summary>
        public void RegisterProvider(Type type, Func<IReferenceProvider> provider) => providers.Add(type, provider);
        /// <summary>
        /// Creates a new provider per requested type on every call, in the requested order; ToList
        /// forces creation now, and an unregistered type throws KeyNotFoundException.
        /// </summary>
        public IEnumerable<IReferenceProvider> CreateReferenceProviders(IEnumerable<Type> providerType) => providerType.Select(t => providers[t]()).ToList();
    }

    internal class TestAttributeProviderFactory : IAttributeProviderFactory
    {
        private readonly Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider>> providers =
            new Dictionary<Type, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider>>();

        public void RegisterAttributeProvider(Type attributeProviderType, Func<ISubscriptionManager, IAddressSpace, IPublishHandlerFactory, ILogger, IAttributeProvider> factoryMethod) =>
            providers.Add(attributeProviderType, factoryMethod);

        public IEnumerable<IAttributeProvider> CreateAttributeProviders(IEnumerable<Type> attributeProviderTypes) =>
            attributeProviderTypes.Select(t => providers[t](null, null, null, null)).ToList();
    }

    /// <summary>
    /// Gives the children listed for the source node's browse path, filtered as reference providers do.
    /// </summary>
    internal class ChildListProvider : IReferenceProvider
    {
        /// <summary>
        /// Keyed by the source node's browse path; each list holds that node's children in order.
        /// </summary>
        private readonly IDictionary<string, List<ReferenceInfo>> children;

        public ChildListProvider(IDictionary<string, List<ReferenceInfo>> children)
        {
            this.children = children;
        }

        public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
        {
            // Takes the first child with the requested browse name, so a later child with the same
            // name is never found this way.
            validRefInfo = Children(sourceNode).FirstOrDefault(c => c.NodeInfo.BrowseName == targetBrowseName);
            return validRefInfo != null
                ? new Status(null, StatusType.Success, true)
                : new Status(StatusCodes.InformationModelStatus.ReferenceNotFound, StatusType.Bad, false);
        }

        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter) =>
            Children(sourceNode).Where(filter.Validate).ToList();

        /// <summary>
        /// A node without an entry gets an empty list, so lookups fail with ReferenceNotFound and
        /// browsing returns nothing instead of throwing.
        /// </summary>
        private IEnumerable<ReferenceInfo> Children(INode sourceNode) =>
            children.TryGetValue(sourceNode.BrowsePath, out var list) ? list : new List<ReferenceInfo>();
    }

    /// <summary>A reference provider that gives the same one child to every node it serves.</summary>
    internal class ExtraChildProvider : IReferenceProvider
    {
        /// <summary>
        /// One ReferenceInfo is built once and handed out for every source node, always the same
        /// instance.
        /// </summary>
        private readonly ReferenceInfo child;

        public ExtraChildProvider(string browseName)
        {
            // An Organizes reference to a FolderNode with a BaseObjectType type definition.
            child = new ReferenceInfo(new Velledex.CCS.InformationModel.BrowseFiltering.Organizes(), new NodeInfo(typeof(FolderNode), browseName, new BaseObjectType()));
        }

        public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
        {
            // Matches only this child's browse name, whatever the source node is.
            validRefInfo = targetBrowseName == child.NodeInfo.BrowseName ? child : null;
            return new Status(null, StatusType.Bad, validRefInfo != null);
        }

        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter) =>
            filter.Validate(child) ? new[] { child } : new ReferenceInfo[0];
    }

    /// <summary>Answers reads of its attributes from a table; writable ones are written into it.</summary>
    internal class TableAttributeProvider : IAttributeProvider, IAttributeWriter
    {
        /// <summary>
        /// Held by reference, so writes change this table in place and later reads of the same
        /// provider see the written values.
        /// </summary>
        private readonly Dictionary<string, object> values;
        /// <summary>
        /// BeginWriteAttribute does not consult this list; it only answers GetWritableAttributes.
        /// </summary>
        private readonly string[] writable;

        public TableAttributeProvider(Dictionary<string, object> values, params string[] writable)
        {
            this.values = values;
            this.writable = writable;
        }

        /// <summary>
        /// Every key is readable; the list is a snapshot taken at the moment of the call.
        /// </summary>
        public IEnumerable<string> GetReadableAttributes() => values.Keys.ToList();

        /// <summary>
        /// Completes before returning: the results are built and the AsyncResult is marked
        /// completed before the caller gets it.
        /// </summary>
        public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
        {
            var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
            // An unknown attribute name throws KeyNotFoundException while the list is built,
            // before any result is set.
            var results = internalReadSpecifier.AttributeNames.Select(name => new AttributeReadResult
            {
                AttributeName = name,
                AttributeValue = values[name],
                Status = new Status(null, StatusType.Success, true)
            }).ToList();
            asyncResult.SetAsCompleted(results, null, true);
            return asyncResult;
        }

        /// <summary>
        /// The cast needs the IAsyncResult returned by this provider's BeginReadAttributes.
        /// </summary>
        public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) =>
            ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();

        public IEnumerable<string> GetWritableAttributes() => writable;

        public IAsyncResult BeginWriteAttribute(NodeRequest request, AsyncCallback callback, object state)
        {
            var asyncResult = new AsyncResult<AttributeWriteResult>(callback, state);
            // Stores the payload under the request's name, adding the name if it is absent; the
            // result always reports success.
            values[request.GetName()] = request.GetPayload();
            asyncResult.SetAsCompleted(new AttributeWriteResult { AttributeName = request.GetName(), Status = new Status(null, StatusType.Success, true) }, null, true);
            return asyncResult;
        }

        /// <summary>
        /// The cast needs the IAsyncResult returned by this provider's BeginWriteAttribute.
        /// </summary>
        public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult) =>
            ((AsyncResult<AttributeWriteResult>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Each table gets its own type because TestModel registers and creates the providers by type.
    /// </summary>
    internal class LabelProvider : TableAttributeProvider
    {
        public LabelProvider() : base(new Dictionary<string, object> { { "Label", "Pressure" }, { "Help", "Process pressure" } }) { }
    }

    internal class UnitProvider : TableAttributeProvider
    {
        public UnitProvider() : base(new Dictionary<string, object> { { "Unit", "kPa" } }) { }
    }

    internal class ValueProvider : TableAttributeProvider
    {
        /// <summary>
        /// Value is the only writable attribute, and it starts at 47.5f.
        /// </summary>
        public ValueProvider() : base(new Dictionary<string, object> { { "Value", 47.5f } }, "Value") { }
    }

    internal class SecondLabelProvider : TableAttributeProvider
    {
        /// <summary>
        /// Also answers Label, with a value that differs from LabelProvider's, giving a second
        /// provider of the same attribute name.
        /// </summary>
        public SecondLabelProvider() : base(new Dictionary<string, object> { { "Label", "Other" } }) { }
    }

    /// <summary>
    /// The information model core as the bootstrapper joins it: registry, type tables, node builder
    /// and address space, with test node and provider factories.
    /// </summary>
    internal class TestModel
    {
        /// <summary>
        /// One logger is shared by the registry, the node factory and every attribute provider
        /// manager.
        /// </summary>
        public readonly RecordingLogger Logger = new RecordingLogger();
        public readonly NodeRegistry Registry;
        public readonly TypeRelationCache ReferenceTypes = new TypeRelationCache();
        public readonly AttributeRegistry AttributeTypes;
        public readonly TestReferenceProviderFactory ReferenceProviders = new TestReferenceProviderFactory();
        public readonly TestAttributeProviderFactory AttributeProviders = new TestAttributeProviderFactory();
        public readonly TestNodeFactory Nodes;
        public readonly ProviderNodeBuilder Builder;
        public AddressSpace Space;

        /// <summary>
        /// One context shared by all calls, holding a single TestUser, so every call is made as the
        /// same user.
        /// </summary>
        public static readonly CallContext Context = new CallContext(new TestUser(), "en", 0, new List<string>());

        public TestModel()
        {
            Registry = new NodeRegistry(Logger);
            AttributeTypes = new AttributeRegistry(AttributeProviders);
            Nodes = new TestNodeFactory(Logger);
            // The same AttributeProviders factory feeds both the attribute registry and the
            // builder, so providers registered below are visible to both.
            Builder = new ProviderNodeBuilder(new CountingNodeIds(), Nodes, ReferenceProviders, Registry, ReferenceTypes, AttributeTypes, AttributeProviders);
            // Closes the cycle between factory and builder; without this, nodes would be created
            // with a null builder.
            Nodes.NodeBuilder = Builder;
            // Each loop pass captures its own type variable, so every factory creates its own
            // provider type, and it creates a new instance per call, so nodes never share a table.
            foreach (var type in new[] { typeof(LabelProvider), typeof(UnitProvider), typeof(ValueProvider), typeof(SecondLabelProvider) })
            {
                AttributeProviders.RegisterAttributeProvider(type, (s, a, p, l) => (IAttributeProvider)Activator.CreateInstance(type));
            }
        }

        public void Start()
        {
            // Builds the address space from the builder and registry as they stand at this point.
            Space = new AddressSpace(Builder, Registry, Logger);
        }

        /// <summary>
        /// Describes a child of node type TNode with the given name, type definition and reference
        /// type, for use in ChildListProvider tables.
        /// </summary>
        public static ReferenceInfo Child<TNode>(string name, BaseObjectType typeDefinition, BaseReferenceType referenceType) =>
            new ReferenceInfo(referenceType, new NodeInfo(typeof(TNode), name, typeDefinition));

        /// <summary>
        /// Addresses a path relative to the given node's id.
        /// </summary>
        public static NodeRelativePath Path(INode from, string path) => new NodeRelativePath { NodeId = from.NodeId, RelativePath = path };
    }
}

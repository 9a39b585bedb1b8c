/*
 * Keeps a table from node type to a construction delegate and builds information-model nodes by
 * looking up the requested type in it. The constructor fills the table. Each delegate builds its
 * node with a new ReferenceProviderManager and a new AttributeProviderManager, both using the
 * logger and device information service that the constructor captured. CreateNode reads the
 * NodeBuilder and AddressSpace properties at call time and hands them to the delegate, so these
 * properties should be set before nodes are created. RegisterHandler can add more types after
 * construction, and it runs under the same lock as CreateNode.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.InformationModel.Aliasing;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

using Velledex.CCS.Common.Logging.Interfaces;

/// <summary>
///   Creates the nodes of the information model.
/// </summary>
public class NodeFactory : INodeFactory {
    /// <summary>
    /// Keys are exact runtime types, and the lookup has no fallback to base types. A subclass of a
    /// registered node that is not registered itself is not found. The dictionary is private and
    /// also serves as the lock object, so only this class locks on it.
    /// </summary>
    private readonly Dictionary<Type, Func<NodeData, INodeBuilder, IAddressSpace, BaseNode>> handlers;

    /// <summary>
    ///   Creates an instance of NodeFactory and registers all the nodes implemented using Fdi Implementation.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="notificationService">The notification service instance.</param>
    /// <param name="browsePathBuilder">The parameter browse path builder.</param>
    /// <param name="activityTrackerProvider">The provider of each device node's activity tracker.</param>
    /// <param name="deviceInformationService">The device information service instance.</param>
    public NodeFactory(ILogger logger, INotificationService notificationService, IParameterBrowsePathBuilder browsePathBuilder, ActivityTrackerProvider activityTrackerProvider, IDeviceInformationService deviceInformationService) {
        // The dictionary must exist before the first RegisterHandler call, because that method
        // locks on it, and locking on a null reference throws ArgumentNullException.
        handlers = new Dictionary<Type, Func<NodeData, INodeBuilder, IAddressSpace, BaseNode>>();
        // Registrations follow one pattern: the delegate ignores addressSpace and passes the node
        // data, the builder and two new managers. No node shares a ReferenceProviderManager or
        // AttributeProviderManager with another. The lambdas capture the logger and
        // deviceInformationService parameters, so every AttributeProviderManager uses those
        // instances.
        RegisterHandler(typeof(UserActionNode), (data, builder, addressSpace) => new UserActionNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(UnsolicitedUiActionNode), (data, builder, addressSpace) => new UnsolicitedUiActionNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ArithmeticVariableNode), (data, builder, addressSpace) => new ArithmeticVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(BitEnumeratedVariableNode), (data, builder, addressSpace) => new BitEnumeratedVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(BitVariableNode), (data, builder, addressSpace) => new BitVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(CollectionNode), (data, builder, addressSpace) => new CollectionNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(CriticalParameterSetNode), (data, builder, addressSpace) => new CriticalParameterSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        // Each type is registered once here. Registering the same type again, here or later
        // through RegisterHandler, throws ArgumentException from Dictionary.Add and stops
        // construction.
        RegisterHandler(typeof(DateVariableNode), (data, builder, addressSpace) => new DateVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        // DeviceNode is the only node kind that also receives activityTrackerProvider. Along with
        // TemplateNode and HistoricDeviceNode, it is one of the few kinds that receive the address
        // space, logger, notification service and browse path builder. The addressSpace passed in
        // here is the factory's AddressSpace property value at creation time.
        RegisterHandler(typeof(DeviceNode), (data, builder, addressSpace) => new DeviceNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService), addressSpace, logger, notificationService, browsePathBuilder, activityTrackerProvider));

        // DeviceSetNode uses the plain pattern and does not receive the address space or the extra
        // services that DeviceNode gets.
        RegisterHandler(typeof(DeviceSetNode), (data, builder, addressSpace) => new DeviceSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(EditWorkspaceNode), (data, builder, addressSpace) => new EditWorkspaceNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(EnumeratedVariableNode), (data, builder, addressSpace) => new EnumeratedVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(FunctionalGroupNode), (data, builder, addressSpace) => new FunctionalGroupNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ImageNode), (data, builder, addressSpace) => new ImageNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(AxisNode), (data, builder, addressSpace) => new AxisNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(PluginNode), (data, builder, addressSpace) => new PluginNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(IndexVariableNode), (data, builder, addressSpace) => new IndexVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(LinkNode), (data, builder, addressSpace) => new LinkNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ListNode), (data, builder, addressSpace) => new ListNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(NonEditWorkspaceNode), (data, builder, addressSpace) => new NonEditWorkspaceNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ObjectsNode), (data, builder, addressSpace) => new ObjectsNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(OfflineViewNode), (data, builder, addressSpace) => new OfflineViewNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(OnlineViewNode), (data, builder, addressSpace) => new OnlineViewNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ParameterSetNode), (data, builder, addressSpace) => new ParameterSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(RecordNode), (data, builder, addressSpace) => new RecordNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ReferenceArrayNode), (data, builder, addressSpace) => new ReferenceArrayNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(RootNode), (data, builder, addressSpace) => new RootNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(StringVariableNode), (data, builder, addressSpace) => new StringVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(SubUidNode), (data, builder, addressSpace) => new SubUidNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(TimeVariableNode), (data, builder, addressSpace) => new TimeVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ByteArrayVariableNode), (data, builder, addressSpace) => new ByteArrayVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(BooleanVariableNode), (data, builder, addressSpace) => new BooleanVariableNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(TopLevelFgAliasNode), (data, builder, addressSpace) => new TopLevelFgAliasNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        // TopLevelFunctionalGroupNode and FunctionalGroupNode are separate keys. Creating one type
        // never yields the other, because the lookup matches the exact Type.
        RegisterHandler(typeof(TopLevelFunctionalGroupNode), (data, builder, addressSpace) => new TopLevelFunctionalGroupNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(BlockSetNode), (data, builder, addressSpace) => new BlockSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(UidNode), (data, builder, addressSpace) => new UidNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(UidRequestNode), (data, builder, addressSpace) => new UidRequestNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ValueArrayNode), (data, builder, addressSpace) => new ValueArrayNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(VariableAliasNode), (data, builder, addressSpace) => new VariableAliasNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(CurrentViewNode), (data, builder, addressSpace) => new CurrentViewNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        // TemplateNode receives the same extra services as DeviceNode, except for activityTrackerProvider.
        RegisterHandler(typeof(TemplateNode), (data, builder, addressSpace) => new TemplateNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService), addressSpace, logger, notificationService, browsePathBuilder));

        // TemplateSetNode uses the plain pattern, unlike TemplateNode registered just above, which
        // also receives the address space and services.
        RegisterHandler(typeof(TemplateSetNode), (data, builder, addressSpace) => new TemplateSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(BlockNode), (data, builder, addressSpace) => new BlockNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(BookmarkSetNode), (data, builder, addressSpace) => new BookmarkSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(BookmarkNode), (data, builder, addressSpace) => new BookmarkNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(DefaultBlockMenuNode), (data, builder, addressSpace) => new DefaultBlockMenuNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(DefaultBlockMenuUidNode), (data, builder, addressSpace) => new DefaultBlockMenuUidNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ActionSetNode), (data, builder, addressSpace) => new ActionSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(UnitRelationSetNode), (data, builder, addressSpace) => new UnitRelationSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(RefreshRelationSetNode), (data, builder, addressSpace) => new RefreshRelationSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(UnitRelationNode), (data, builder, addressSpace) => new UnitRelationNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(RefreshRelationNode), (data, builder, addressSpace) => new RefreshRelationNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(GraphNode), (data, builder, addressSpace) => new GraphNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(DdTemplateSetNode), (data, builder, addressSpace) => new DdTemplateSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(DdTemplateNode), (data, builder, addressSpace) => new DdTemplateNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ResourceMenuNode), (data, builder, addressSpace) => new ResourceMenuNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        // The fully qualified name takes ResourceImageNode from the Fdi.Nodes namespace, and the
        // key and the constructed class are written the same way. A lookup must pass that exact
        // type to match.
        RegisterHandler(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceImageNode), (data, builder, addressSpace) => new Velledex.CCS.InformationModel.Fdi.Nodes.ResourceImageNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ResourceUidNode), (data, builder, addressSpace) => new ResourceUidNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(ResourceSubUidNode), (data, builder, addressSpace) => new ResourceSubUidNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        // ResourceAxisNode is written out in full, like ResourceImageNode, and is a different key
        // from AxisNode.
        RegisterHandler(typeof(Velledex.CCS.InformationModel.Fdi.Nodes.ResourceAxisNode), (data, builder, addressSpace) => new Velledex.CCS.InformationModel.Fdi.Nodes.ResourceAxisNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        RegisterHandler(typeof(HistoricSetNode), (data, builder, addressSpace) => new HistoricSetNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));

        // HistoricDeviceNode takes the same argument list as TemplateNode. It gets the address
        // space, logger, notification service and browse path builder, but not the activity
        // tracker provider.
        RegisterHandler(typeof(HistoricDeviceNode), (data, builder, addressSpace) => new HistoricDeviceNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService), addressSpace, logger, notificationService, browsePathBuilder));

        RegisterHandler(typeof(HistoricViewNode), (data, builder, addressSpace) => new HistoricViewNode(data, builder, new ReferenceProviderManager(), new AttributeProviderManager(logger, deviceInformationService)));
    }

    /// <summary>
    /// Adds a construction delegate for one node type, so types registered after construction can
    /// be created by CreateNode. Dictionary.Add throws ArgumentNullException for a null type and
    /// ArgumentException for a type already present. A registered delegate therefore cannot be
    /// replaced. A null handler is stored as given, and CreateNode throws NullReferenceException
    /// when it tries to invoke it.
    /// </summary>
    public void RegisterHandler(Type type, Func<NodeData, INodeBuilder, IAddressSpace, BaseNode> handler) {
        // Dictionary is not safe for a write running alongside a read. Taking the same lock here
        // and in CreateNode means a registration never overlaps a lookup.
        lock (handlers) {
            handlers.Add(type, handler);
        }
    }

    /// <summary>
    /// Passed to every delegate as the builder argument. It is read at each CreateNode call, so a
    /// new value affects only nodes created afterwards. If it was never set, handlers receive null.
    /// </summary>
    public INodeBuilder NodeBuilder { get; set; }

    /// <summary>
    /// Only the DeviceNode, TemplateNode and HistoricDeviceNode delegates pass this value into the
    /// node. For every other type it is read and then ignored. Like NodeBuilder, it is read at each
    /// creation, so nodes built before and after a change can hold different address spaces.
    /// </summary>
    public IAddressSpace AddressSpace { get; set; }

    /// <summary>
    /// Finds the delegate for nodeType and runs it with nodeData and the current property values.
    /// For example, CreateNode(typeof(BitVariableNode), data) runs the BitVariableNode delegate.
    /// That delegate returns new BitVariableNode(data, NodeBuilder, new ReferenceProviderManager(),
    /// new AttributeProviderManager(logger, deviceInformationService)). An unregistered type throws
    /// KeyNotFoundException, and a null nodeType throws ArgumentNullException. The result is typed
    /// as BaseNode, so callers cast it to the concrete node type.
    /// </summary>
    public BaseNode CreateNode(Type nodeType, NodeData nodeData) {
        BaseNode node;
        lock (handlers) {
            // The node constructor runs while the lock is held. Concurrent CreateNode calls
            // therefore build nodes one at a time, and a slow constructor delays other creations
            // and registrations. An exception from the constructor propagates out of the lock
            // statement, which releases the lock first. NodeBuilder and AddressSpace are read
            // inside the lock, but their setters are not locked, so a value set on another thread
            // can change between two calls.
            node = handlers[nodeType].Invoke(nodeData, NodeBuilder, AddressSpace);
        }

        // The factory keeps no reference to the new node. Each call returns a separate instance,
        // and the caller owns it and is responsible for placing it in the model.
        return node;
    }
}

/*
 * Generates the UID XML for a top-level menu of the fixture device and checks the elements and
 * bookmarks written. The test wires a UidGeneratorFactory by hand and closes its loop by giving
 * the factory an owner resolver that maps DD item types to generators. It then asks the factory
 * for the menu generator and runs it against a UID node whose node data binds the menu's
 * configuration reference. The core alias's SubscriptionRegistry, shared by the factory and the
 * axis writer, records a bookmark entry per written item under the UID node's id.
 */
extern alias core;

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// The UID XML of a menu of PT-301: 131's UidGeneratorFactory (wired with 108's classes in the positions
    /// 047's bootstrapper gives them) hands out the menu generator, which writes the menu's label and its items through
    /// the generators the DD item types map to (parameters: ParameterUidGenerator), as the UI definition provider asks.
    /// </summary>
    public class MenuUidXmlTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;

        public MenuUidXmlTests(DeviceFixture device)
        {
            _device = device;
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>Builds the nodes a UID node inserts references to with 131's node factory, as the address space's node builder does.</summary>
        internal sealed class FactoryNodeBuilder : INodeBuilder
        {
            /// <summary>
            /// Node creation is delegated to this factory; the new node's browse path is placed
            /// under the parent's.
            /// </summary>
            private readonly NodeFactory _factory;

            public FactoryNodeBuilder(NodeFactory factory) => _factory = factory;

            public INode CreateNode(NodeInfo nodeInfo, INode parentNode) =>
                _factory.CreateNode(nodeInfo.NodeType, DeviceFixture.Data(nodeInfo.BrowseName, nodeInfo.Data, parentNode.BrowsePath));

            /// <summary>
            /// Only CreateNode is supported; deleting, detaching, removing or releasing would throw
            /// NotSupportedException and fail the test.
            /// </summary>
            public void DeleteNode(NodeId nodeId) => throw new System.NotSupportedException();

            public void DetachNode(NodeId nodeId) => throw new System.NotSupportedException();

            public void RemoveReference(NodeId nodeId) => throw new System.NotSupportedException();

            public void ReleaseNode(NodeId nodeId) => throw new System.NotSupportedException();
        }

        private UidGeneratorFactory NewFactory(core::SubscriptionRegistry store, BookmarkXmlConverter bookmarks)
        {
            var logger = _device.Stack.Logger;
            var serialization = _device.Stack.SerializationBootstrapper.DataSerializationService;
            var statusXml = new StatusXmlWriter(_device.Stack.StatusBootstrapper.StatusSerializer);
            // DeviceHost's rules as its settings give them: invalid items are left out, every UID type is written inline.
            var validity = new DeviceHost.ValidityRule(false);
            var subUids = new DeviceHost.SubUidRules(new UidType[0]);
            // Element and attribute providers the element registry looks up; the value-bearing
            // ones take the serialization service.
            var namedProviders = new List<INamedProvider>
            {
                new HeightNode(), new HelpNode(), new ItemIdNode(), new LabelNode(), new LengthNode(), new LineColorNode(), new LineTypeNode(),
                new MaximumValueNode(serialization), new MinimumValueNode(serialization), new NumberOfPointsNode(), new OrientationNode(),
                new ScalingNode(), new UnitsNode(serialization), new ValidityNode(), new VisibilityNode(), new WaveFormTypeNode(), new WidthNode(),
                new XIncrementNode(serialization), new XInitialNode(serialization), new ChartTypeElement(), new HandlingElement(),
                new CycleTimeElement(), new EmphasisElement(),
            };
            // Child rules, one per DD item kind, that say which children each kind's UID element
            // gets.
            var childRules = new List<ITypeCollectionProvider>
            {
                new ChartChildRule(), new CollectionChildRule(), new EditDisplayChildRule(), new GraphChildRule(), new GridChildRule(),
                new LinkChildRule(), new ListChildRule(), new MenuChildRule(), new RecordChildRule(), new SourceChildRule(),
                new ValueArrayChildRule(), new VectorChildRule(), new WaveFormChildRule(), new WriteAsOneChildRule(),
            };
            // The same store goes to the factory and to the axis writer, and the bookmark
            // converter passed in is the one the test later uses to decode bookmarks.
            var factory = new UidGeneratorFactory(store, validity, new ActionTypeResolver(logger), new AxisReferenceWriter(store, statusXml),
                new MenuStyleResolver(), new DdItemReferenceCollector(logger), serialization, statusXml, logger, new ItemElementBuilder(statusXml),
                new GeneratorRegistry(new List<IMenuStyleNamed>()), new ElementRegistry(namedProviders), subUids, new ChildRuleRegistry(childRules),
                new SupportedReferenceFilter(), new DotNetWrapper(), bookmarks);
            // Menus go to MenuElementRouter, variables to ParameterUidGenerator and actions to
            // ReferenceItemWriter. The resolver is given the factory so it can get these
            // generators from it.
            var owner = new DdItemGeneratorResolver(new List<ITypeProvider>
            {
                new GeneratorMapping(typeof(Menu), typeof(MenuElementRouter)),
                new GeneratorMapping(typeof(Variable), typeof(ParameterUidGenerator)),
                new GeneratorMapping(typeof(Action), typeof(ReferenceItemWriter)),
            }, factory);
            // The factory and its owner resolver refer to each other, so the owner can only be set
            // after both exist and before any generator runs.
            factory.OwnerGenerator = owner;
            // The view context is an action generator that also resolves items through the owner.
            factory.ViewContext = new ActionUidGenerator(statusXml, owner, logger);
            return factory;
        }

        [Fact]
        public void AMenusUid_HoldsItsLabel_AndItsParametersWithTheirBookmarks()
        {
            var context = DeviceFixture.NewContext();
            // Looks up process_variables_root_menu under the workspace; the assert stops the test
            // if the menu is missing.
            Assert.True(new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "process_variables_root_menu", context, out var menuInfo).IsSuccessful);
            // A node is built from the reference data only to get the menu's configuration
            // reference.
            var menuReference = ((TopLevelFunctionalGroupNode)System.Activator.CreateInstance(menuInfo.NodeInfo.NodeType,
                DeviceFixture.Data(menuInfo.NodeInfo.BrowseName, menuInfo.NodeInfo.Data), null, new ReferenceProviderManager(), null)).ConfigurationReference;
            // The UID node's data binds the menu reference, manager, device and workspace handle.
            // Its node builder uses a real NodeFactory to create the nodes inserted for the menu's
            // items.
            var uidNode = new UidNode(DeviceFixture.Data("Uid", new Dictionary<string, object>
            {
                { "ConfigurationReference", menuReference },
                { "ConfigurationManager", _device.Manager },
                { "AccessControlNode", _device.Device },
                { "WorkspaceId", _device.Workspace.WorkspaceHandle },
            }, _device.Workspace.BrowsePath), new FactoryNodeBuilder(new NodeFactory(_device.Stack.Logger, _device.Stack.Notifications, null,
                new ActivityTrackerProvider(_device.Stack.Logger), _device.Stack.DeviceInformation)), new ReferenceProviderManager(), null);
            // A fresh registry, so after generation it holds only this menu's entries.
            var store = new core::SubscriptionRegistry();

            var bookmarks = new BookmarkXmlConverter(new StatusXmlWriter(_device.Stack.StatusBootstrapper.StatusSerializer), _device.Stack.Logger,
                _device.Stack.SerializationBootstrapper.DataSerializationService);
            // The generator is selected by type and then used through IUiElementUpdater.
            var generator = NewFactory(store, bookmarks).GetElementWriter(typeof(MenuUidGenerator));
            var root = new XElement("UID");
            var readInfo = new AttributeReadInfo();
            // Root is passed as both parent and document root; readInfo is passed by ref so the
            // generator can update it.
            var menu = ((IUiElementUpdater)generator).UpdateUiElement(root, root, menuReference, new NodeContext(uidNode, context, null), ref readInfo);

            // The returned element is the Menu child the generator appended to root.
            Assert.Same(menu, root.Element("Menu"));
            Assert.Equal("Process variables", menu.Element("Label")?.Value);
            var parameters = menu.Element("Items").Elements("Parameter").ToList();
            // Three parameter items, each referring to its inserted node through a NodeId
            // attribute.
            Assert.Equal(3, parameters.Count);
            Assert.All(parameters, p => Assert.NotNull(p.Attribute("NodeId")));
            // The menu's bookmark data round-trips: it decodes back to the menu generator type and
            // the menu's own reference id.
            var bookmark = menu.Element("Bookmark").Element("BookmarkData").ToString();
            Assert.Equal(typeof(MenuUidGenerator), bookmarks.ResolveUidGeneratorType(bookmark));
            Assert.True(menuReference.Identifier.Equals(bookmarks.ParseReferenceId(bookmark)));
            Assert.All(parameters, p => Assert.NotNull(p.Element("Bookmark")));
            // The registry holds the bookmark entries under the UID node's id, in the order
            // pressure, pv_unit, loop_current.
            Assert.Equal(new[] { "pressure", "pv_unit", "loop_current" }, store.GetReferencesById(uidNode.NodeId).Select(r => ((Variable)((BookmarkEntry)r).Item.DdItem).Name));
        }
    }
}

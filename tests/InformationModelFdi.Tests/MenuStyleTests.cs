extern alias core;

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// Menu styles of PT-301's menus: the eight menu-style resolvers and the style-to-generator table as 047's bootstrapper
    /// builds them, wired into 131's UidGeneratorFactory (UidContext = MenuGeneratorFactory); the style the engine stores
    /// for a menu comes from MenuStyleResolver.
    /// </summary>
    public class MenuStyleTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;
        private readonly core::SubscriptionRegistry _store = new core::SubscriptionRegistry();

        public MenuStyleTests(DeviceFixture device)
        {
            _device = device;
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>
        /// The style stored for a menu. PT-301's description gives its menus none, and the configuration engine does not
        /// serve the MenuStyle attribute (it answers AttributeNotSupported), so the test says which style the menus carry.
        /// </summary>
        private sealed class StoredStyle : IMenuStyleProvider
        {
            public ImsMenuStyle Style { get; set; }

            public ImsMenuStyle GetMenuStyle(ConfigNodeAdapter node, Reference reference, CallContext context) => Style;
        }

        /// <summary>047's menuMappingStrategyBindings.</summary>
        private static List<IMenuStyleNamed> Resolvers() => new List<IMenuStyleNamed>
        {
            new MenuStyleGenerator(), new MenuStyleNode(), new DialogItem(), new MenuResolver(), new PageItemGenerator(),
            new TableMenuStyle(), new UidMenuStyle(), new LinkMenuStyleResolver(),
        };

        /// <summary>047's nodeAttributeBindings: the generator each menu style selects.</summary>
        private static readonly Dictionary<ImsMenuStyle, System.Type> Generators = new Dictionary<ImsMenuStyle, System.Type>
        {
            { ImsMenuStyle.Menu, typeof(MenuUidGenerator) }, { ImsMenuStyle.Window, typeof(WindowUidGenerator) },
            { ImsMenuStyle.Dialog, typeof(DialogUidGenerator) }, { ImsMenuStyle.Group, typeof(GroupUidGenerator) },
            { ImsMenuStyle.Page, typeof(PageUidGenerator) }, { ImsMenuStyle.Table, typeof(TableUidGenerator) },
        };

        private MenuGeneratorFactory NewWriters(IMenuStyleProvider styles)
        {
            var logger = _device.Stack.Logger;
            var serialization = _device.Stack.SerializationBootstrapper.DataSerializationService;
            var statusXml = new StatusXmlWriter(_device.Stack.StatusBootstrapper.StatusSerializer);
            // DeviceHost's rules as its settings give them: invalid items are left out, every UID type is written inline.
            var validity = new DeviceHost.ValidityRule(false);
            var subUids = new DeviceHost.SubUidRules(new UidType[0]);
            var bookmarks = new BookmarkXmlConverter(statusXml, logger, serialization);
            var namedProviders = new List<INamedProvider>
            {
                new HeightNode(), new HelpNode(), new ItemIdNode(), new LabelNode(), new LengthNode(), new LineColorNode(), new LineTypeNode(),
                new MaximumValueNode(serialization), new MinimumValueNode(serialization), new NumberOfPointsNode(), new OrientationNode(),
                new ScalingNode(), new UnitsNode(serialization), new ValidityNode(), new VisibilityNode(), new WaveFormTypeNode(), new WidthNode(),
                new XIncrementNode(serialization), new XInitialNode(serialization), new ChartTypeElement(), new HandlingElement(),
                new CycleTimeElement(), new EmphasisElement(),
            };
            var childRules = new List<ITypeCollectionProvider>
            {
                new ChartChildRule(), new CollectionChildRule(), new EditDisplayChildRule(), new GraphChildRule(), new GridChildRule(),
                new LinkChildRule(), new ListChildRule(), new MenuChildRule(), new RecordChildRule(), new SourceChildRule(),
                new ValueArrayChildRule(), new VectorChildRule(), new WaveFormChildRule(), new WriteAsOneChildRule(),
            };
            var factory = new UidGeneratorFactory(_store, validity, new ActionTypeResolver(logger), new AxisReferenceWriter(_store, statusXml),
                styles, new DdItemReferenceCollector(logger), serialization, statusXml, logger, new ItemElementBuilder(statusXml),
                new GeneratorRegistry(Resolvers()), new ElementRegistry(namedProviders), subUids, new ChildRuleRegistry(childRules),
                new SupportedReferenceFilter(), new DotNetWrapper(), bookmarks);
            var owner = new DdItemGeneratorResolver(new List<ITypeProvider>
            {
                new GeneratorMapping(typeof(Menu), typeof(MenuElementRouter)),
                new GeneratorMapping(typeof(Variable), typeof(ParameterUidGenerator)),
                new GeneratorMapping(typeof(Action), typeof(ReferenceItemWriter)),
                new GeneratorMapping(typeof(Plugin), typeof(ValidityAttributeParser)),
            }, factory);
            var writers = new MenuGeneratorFactory(Generators.Select(g => (IMenuStyleTypeProvider)new MenuStyleMapping(g.Key, g.Value)).ToList(), factory);
            factory.OwnerGenerator = owner;
            factory.ViewContext = new ActionUidGenerator(statusXml, owner, logger);
            factory.UidContext = writers;
            return writers;
        }

        /// <summary>The reference of a top-level menu of PT-301 and a UID request node at the given path holding it.</summary>
        private (Reference Menu, UidRequestNode Node) MenuAt(string menuName, string parentPath)
        {
            var context = DeviceFixture.NewContext();
            Assert.True(new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, menuName, context, out var menuInfo).IsSuccessful);
            var menuReference = ((TopLevelFunctionalGroupNode)System.Activator.CreateInstance(menuInfo.NodeInfo.NodeType,
                DeviceFixture.Data(menuInfo.NodeInfo.BrowseName, menuInfo.NodeInfo.Data), null, new ReferenceProviderManager(), null)).ConfigurationReference;
            var node = new UidRequestNode(DeviceFixture.Data("Uid", new Dictionary<string, object>
            {
                { "ConfigurationReference", menuReference },
                { "ConfigurationManager", _device.Manager },
                { "AccessControlNode", _device.Device },
                { "WorkspaceId", _device.Workspace.WorkspaceHandle },
            }, parentPath), new MenuUidXmlTests.FactoryNodeBuilder(new NodeFactory(_device.Stack.Logger, _device.Stack.Notifications, null,
                new ActivityTrackerProvider(_device.Stack.Logger), _device.Stack.DeviceInformation)), new ReferenceProviderManager(), null);
            return (menuReference, node);
        }

        /// <summary>
        /// The UI definition of a menu node (MenuUidGenerator2, as 047 builds it for UserInterfaceAttributeProvider) is the
        /// element its stored style selects, and its sub-menus are routed by theirs (MenuElementRouter and the resolver of
        /// the element they sit in); a menu without a style takes the style of its place: an online root menu (and a
        /// non-HART offline root menu) is the menu tree, HART's offline root menu and any other menu a window.
        /// </summary>
        [Fact]
        public void AMenuNodesUiDefinition_IsTheElementItsStyleSelects()
        {
            var stored = new StoredStyle { Style = ImsMenuStyle.Dialog };
            var resolver = new MenuUidGenerator2(NewWriters(stored), stored);
            var workspace = _device.Workspace.BrowsePath;
            var hart = new HartProtocol(7);
            XElement Ui(string menuName, string place, IProtocol protocol)
            {
                var menu = MenuAt(menuName, workspace + "/" + place);
                return ((XElement)resolver.ResolveReference(menu.Menu, new NodeContext(menu.Node, DeviceFixture.NewContext(), protocol)).Value).Elements().Single();
            }

            var dialog = Ui("device_root_menu", "device_root_menu", hart);
            Assert.Equal("Dialog", dialog.Name.LocalName);
            Assert.Equal(new[] { "Device information", "Range" }, dialog.Element("Items").Elements("Dialog").Select(d => d.Element("Label")?.Value));
            Assert.Equal(4, dialog.Element("Items").Elements("Parameter").Count());

            stored.Style = ImsMenuStyle.Table;
            Assert.Equal("Table", Ui("process_variables_root_menu", "process_variables_root_menu", hart).Name.LocalName);

            stored.Style = ImsMenuStyle.NotDefined;
            Assert.Equal("Window", Ui("process_variables_root_menu", "process_variables_root_menu", hart).Name.LocalName);
            Assert.Equal("Menu", Ui("process_variables_root_menu", "root_menu", hart).Name.LocalName);
            Assert.Equal("Window", Ui("process_variables_root_menu", "offline_root_menu", hart).Name.LocalName);
            Assert.Equal("Menu", Ui("process_variables_root_menu", "offline_root_menu", null).Name.LocalName);
        }

        /// <summary>
        /// Whatever style the engine stores (the six styles or none), a menu placed under any element the generators build
        /// resolves to a style that selects a generator: otherwise the menu becomes an error status instead of its UID.
        /// </summary>
        [Fact]
        public void EveryStoredStyle_UnderEveryElement_SelectsAGenerator()
        {
            var menu = MenuAt("device_root_menu", _device.Workspace.BrowsePath + "/device_root_menu");
            var styles = new[] { ImsMenuStyle.Dialog, ImsMenuStyle.Group, ImsMenuStyle.Menu, ImsMenuStyle.NotDefined, ImsMenuStyle.Page, ImsMenuStyle.Table, ImsMenuStyle.Window };
            foreach (var named in Resolvers())
            {
                var element = new XElement(named.GetName());
                new XElement("Window", new XElement("Items", element));
                foreach (var protocol in new IProtocol[] { new HartProtocol(7), null })
                {
                    foreach (var style in styles)
                    {
                        var resolved = named.GetResolverProvider().ResolveMenuStyle(element, style, menu.Menu, new NodeContext(menu.Node, DeviceFixture.NewContext(), protocol));
                        Assert.True(Generators.ContainsKey(resolved), $"{named.GetName()}: {style} -> {resolved}");
                    }
                }
            }
        }

        /// <summary>
        /// A dialog is modal: a menu that asks to be a window is shown inside it (as a page of the dialog, or as a dialog when
        /// it sits in a menu of the dialog), and a menu of a UID request is always a dialog.
        /// </summary>
        [Fact]
        public void AWindowInsideADialog_IsNoWindow()
        {
            var menu = MenuAt("device_root_menu", _device.Workspace.BrowsePath + "/device_root_menu");
            var context = new NodeContext(menu.Node, DeviceFixture.NewContext(), new HartProtocol(7));
            var inDialog = new XElement("Dialog");
            var menuInDialog = new XElement("Menu");
            new XElement("Dialog", new XElement("Items", menuInDialog));
            var inRequest = new XElement("Group");
            new XElement("UidRequest", inRequest);

            Assert.Equal(ImsMenuStyle.Page, new DialogItem().ResolveMenuStyle(inDialog, ImsMenuStyle.Window, menu.Menu, context));
            Assert.Equal(ImsMenuStyle.Dialog, new MenuStyleGenerator().ResolveMenuStyle(menuInDialog, ImsMenuStyle.Window, menu.Menu, context));
            Assert.Equal(ImsMenuStyle.Dialog, new MenuResolver().ResolveMenuStyle(inRequest, ImsMenuStyle.Window, menu.Menu, context));
        }

        /// <summary>
        /// A menu that holds parameters is not shown as a menu of menus (non-HART devices: the engine is asked for the
        /// menu's items); a HART menu keeps its style.
        /// </summary>
        [Fact]
        public void AMenuHoldingParameters_IsShownAsAView()
        {
            var menu = MenuAt("process_variables_root_menu", _device.Workspace.BrowsePath + "/process_variables_root_menu");
            var other = new NodeContext(menu.Node, DeviceFixture.NewContext(), null);
            var hart = new NodeContext(menu.Node, DeviceFixture.NewContext(), new HartProtocol(7));
            var inMenu = new XElement("Menu");
            new XElement("Window", new XElement("Items", inMenu));

            Assert.Equal(ImsMenuStyle.Dialog, new MenuStyleGenerator().ResolveMenuStyle(inMenu, ImsMenuStyle.Menu, menu.Menu, other));
            Assert.Equal(ImsMenuStyle.Page, new DialogItem().ResolveMenuStyle(new XElement("Dialog"), ImsMenuStyle.Menu, menu.Menu, other));
            Assert.Equal(ImsMenuStyle.Window, new MenuResolver().ResolveMenuStyle(new XElement("Group"), ImsMenuStyle.Page, menu.Menu, other));
            Assert.Equal(ImsMenuStyle.Page, new PageItemGenerator().ResolveMenuStyle(new XElement("Page"), ImsMenuStyle.Window, menu.Menu, other));
            Assert.Equal(ImsMenuStyle.Menu, new MenuStyleGenerator().ResolveMenuStyle(inMenu, ImsMenuStyle.Menu, menu.Menu, hart));
        }

        /// <summary>A linked menu opens as a window, unless the link sits in a table (LinkElementBuilder's TableOverride).</summary>
        [Fact]
        public void ALinkedMenu_IsAWindow_OrATableInATable()
        {
            var menu = MenuAt("device_root_menu", _device.Workspace.BrowsePath + "/device_root_menu");
            var context = new NodeContext(menu.Node, DeviceFixture.NewContext(), new HartProtocol(7));

            Assert.Equal(ImsMenuStyle.Window, new LinkMenuStyleResolver().ResolveMenuStyle(new XElement("Link"), ImsMenuStyle.Dialog, menu.Menu, context));
            Assert.Equal(ImsMenuStyle.Table, new LinkMenuStyleResolver().ResolveMenuStyle(new XElement("Link", new XElement("TableOverride")), ImsMenuStyle.Dialog, menu.Menu, context));
        }
    }
}

/*
 * Tests browsing the fixture device's workspace through the reference providers and the
 * synchronous configuration wrapper. Node and ParameterSet build nodes straight from node data, so
 * a test can take a reference returned by one provider and browse the node it names with the next.
 * The top-level menu provider gives the device's menus, ReferenceProvider lists a menu's items,
 * and the same provider lists a sub-menu's own items. Other tests check that unknown or
 * unsupported browse names give a failed status with a null out value, and that the parameter set
 * lists parameters whose Label is read from the configuration.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;
using ConfigurationReference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// Browsing the HART device PT-301 through the FDI node layer (108) over the configuration engine: the workspace
    /// node's top-level menus (TopLevelMenuReferenceProvider), its parameter set and a parameter's attributes
    /// (ConfigurationSynchronousWrapper), and the set providers' browse names.
    /// </summary>
    public class BrowseTests : IClassFixture<DeviceFixture>
    {
        /// <summary>
        /// Shared by all tests in the class; these tests only browse and read, so they leave its
        /// state as they found it.
        /// </summary>
        private readonly DeviceFixture _device;

        public BrowseTests(DeviceFixture device)
        {
            _device = device;
            // Fails each test at once if the fixture's configuration was not created.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>Makes the node a reference names, from the node data the reference carries, as the node factory does.</summary>
        private static T Node<T>(ReferenceInfo reference) where T : INode =>
            (T)System.Activator.CreateInstance(reference.NodeInfo.NodeType, DeviceFixture.Data(reference.NodeInfo.BrowseName, reference.NodeInfo.Data), null, new ReferenceProviderManager(), null);

        /// <summary>The workspace's parameter set node, with the node data SetReferenceProvider gives it.</summary>
        private ParameterSetNode ParameterSet() =>
            new ParameterSetNode(DeviceFixture.Data("ParameterSet", new Dictionary<string, object> { { "TopologyElement", _device.Workspace } }), null, new ReferenceProviderManager(), null);

        [Fact]
        public void Workspace_ListsTheDevicesTopLevelMenus()
        {
            // NullFilter lets every top-level menu through. The test requires the known root menu
            // to be among them and each entry to be typed as a top-level functional group node.
            var menus = new TopLevelMenuReferenceProvider().GetAllReferenceInfos(_device.Workspace, DeviceFixture.NewContext(), new NullFilter()).ToList();

            Assert.Contains("device_root_menu", menus.Select(m => m.NodeInfo.BrowseName));
            Assert.All(menus, m => Assert.Equal(typeof(TopLevelFunctionalGroupNode), m.NodeInfo.NodeType));
        }

        [Fact]
        public void TopLevelMenuByName_GivesANodeBoundToThatMenu()
        {
            // The lookup fills the out reference only on success, so the status is asserted before
            // the reference is used.
            var status = new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "device_root_menu", DeviceFixture.NewContext(), out var reference);
            Assert.True(status.IsSuccessful, status.ToString());

            // Node<T> invokes the constructor of the type named in the reference with that
            // reference's data, so the node carries whatever the provider put into it.
            var menu = Node<TopLevelFunctionalGroupNode>(reference);

            // The DD item is cast to Menu to confirm the node is bound to the named menu, not only
            // named after it.
            Assert.Equal("device_root_menu", ((Menu)menu.ConfigurationReference.DdItem).Name);
            // Assert.Same requires the fixture's own manager and device instances, not equal ones.
            Assert.Same(_device.Manager, menu.ConfigurationManager);
            Assert.Same(_device.Device, menu.AccessControlNode);
            Assert.Equal(_device.Workspace.WorkspaceHandle, menu.WorkspaceHandle);
        }

        [Fact]
        public void AMenu_ListsItsItems_AsFunctionalGroupVariableAndActionNodes()
        {
            // The lookup status is not checked here; TopLevelMenuByName covers that call.
            new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "device_root_menu", DeviceFixture.NewContext(), out var reference);
            var menu = Node<TopLevelFunctionalGroupNode>(reference);

            // the menu's ITEMS keyword child, then that child's children
            var items = new ReferenceProvider().GetAllReferenceInfos(menu, DeviceFixture.NewContext(), new NullFilter()).ToDictionary(i => i.NodeInfo.BrowseName, i => i.NodeInfo.NodeType);

            // Keys are compared as a sequence, which also fixes the order in which
            // ReferenceProvider lists the menu's items.
            Assert.Equal(new[] { "device_information_menu", "range_menu", "tag", "descriptor", "message", "date", "write_message_method" }, items.Keys);
            Assert.Equal(typeof(FunctionalGroupNode), items["range_menu"]);
            Assert.Equal(typeof(UserActionNode), items["write_message_method"]);
            // Variable items may be a subtype of VariableNode, so assignability is checked rather
            // than the exact type; on failure the message shows the actual type.
            Assert.True(typeof(VariableNode).IsAssignableFrom(items["tag"]), items["tag"].ToString());

            // The same provider also resolves a single item by its browse name.
            var status = new ReferenceProvider().TryGetReferenceInfo(menu, "message", DeviceFixture.NewContext(), out var message);
            Assert.True(status.IsSuccessful, status.ToString());
            Assert.Equal("message", message.NodeInfo.BrowseName);

            // a sub-menu's node lists its own items (its key runs through the menu above: Menu, Items, Index, Menu)
            new ReferenceProvider().TryGetReferenceInfo(menu, "range_menu", DeviceFixture.NewContext(), out var range);
            // The sub-menu's node is built from the reference returned for range_menu, so browsing
            // it lists range_menu's own items, again compared in order.
            var rangeItems = new ReferenceProvider().GetAllReferenceInfos(Node<FunctionalGroupNode>(range), DeviceFixture.NewContext(), new NullFilter());
            Assert.Equal(new[] { "pv_unit", "upper_range_value", "lower_range_value", "damping_value", "transfer_function", "alarm_selection_code" },
                rangeItems.Select(i => i.NodeInfo.BrowseName));
        }

        [Fact]
        public void UnknownBrowseNames_GiveAFailedStatusAndNoReference()
        {
            var context = DeviceFixture.NewContext();

            // Every failed lookup below must also leave its out reference null.
            Assert.False(new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "no_such_menu", context, out var menu).IsSuccessful);
            Assert.Null(menu);

            // The action-set provider asked for Actions on this device answers BrowseNameNotFound.
            var set = new ActionSetReferenceProvider().TryGetReferenceInfo(_device.Workspace, "Actions", context, out var actions);
            Assert.Equal(StatusCodes.InformationModelStatus.BrowseNameNotFound, set.StatusData);
            Assert.Null(actions);

            // The critical-parameter-set provider rejects ParameterSet as InvalidBrowseName, a
            // different code from BrowseNameNotFound.
            var critical = new CriticalParameterSetReferenceProvider().TryGetReferenceInfo(_device.Workspace, "ParameterSet", context, out var parameters);
            Assert.Equal(StatusCodes.InformationModelStatus.InvalidBrowseName, critical.StatusData);
            Assert.Null(parameters);

            // The wrapper reports an unknown parameter through a failed status and a null
            // Parameter rather than by throwing.
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(ParameterSet(), "no_such_parameter", context);
            Assert.False(parameter.Status.IsSuccessful);
            Assert.Null(parameter.Parameter);
        }

        [Fact]
        public void AnElementByANonNumericOrNegativeName_IsNotFound()
        {
            // the device holds no reference array, so the menu node stands as the container asked
            new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "device_root_menu", DeviceFixture.NewContext(), out var reference);
            var menu = Node<TopLevelFunctionalGroupNode>(reference);

            foreach (var name in new[] { "range_menu", "-1" })
            {
                // DdItemReferenceProvider2 gives NodeNotFound and a null element for both names.
                // This includes range_menu, which ReferenceProvider does resolve as an item of the
                // same menu.
                var status = new DdItemReferenceProvider2().TryGetReferenceInfo(menu, name, DeviceFixture.NewContext(), out var element);
                Assert.Equal(StatusCodes.InformationModelStatus.NodeNotFound, status.StatusData);
                Assert.Null(element);
            }
        }

        [Fact]
        public void ParameterSet_ListsAndReadsTheDevicesParameters()
        {
            var parameterSet = ParameterSet();

            // Lists the whole parameter set; only that it is not empty is checked, not its
            // contents.
            var parameters = ConfigurationSynchronousWrapper.GetParameterSet(parameterSet, DeviceFixture.NewContext());
            Assert.True(parameters.Status.IsSuccessful, parameters.Status.ToString());
            Assert.NotEmpty(parameters.Parameters);

            var pressure = ConfigurationSynchronousWrapper.GetParameterByName(parameterSet, "pressure", DeviceFixture.NewContext());
            Assert.True(pressure.Status.IsSuccessful, pressure.Status.ToString());
            // Reads attributes straight from the manager with the fixture's workspace handle,
            // outside the node layer, and asks only for Label.
            var attributes = ConfigurationSynchronousWrapper.GetAttributes(_device.Manager, pressure.Parameter, _device.Workspace.WorkspaceHandle,
                new[] { new AttributeSpecifier(AttributeNameEnum.Label) }, DeviceFixture.NewContext());

            Assert.True(attributes.Status.IsSuccessful, attributes.Status.ToString());
            // Single fails if Label is missing or returned more than once; the value is compared
            // as a string.
            Assert.Equal("Pressure", attributes.AttributeResults.Single(a => a.AttributeName == AttributeNameEnum.Label).Value?.ToString());
        }
    }
}

/*
 * Checks that NodeFactory turns a reference's node type and node data into a node of the right
 * class, wired to the device's manager, access-control node and workspace. Each test gets a
 * ReferenceInfo from a reference provider and passes it to Create, which hands its type and data
 * to CreateNode. Parameter follows the same path a menu's variable takes: it resolves the
 * parameter by name, reads its variable-type attribute, then builds the reference from that type.
 * Every intermediate status is asserted, so a failure reports the configuration's own status text.
 * The DeviceFixture is shared by the class, and xUnit builds the factory anew for each test.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// 131's NodeFactory as the information model's bootstrapper makes it (DeviceHost's logger, notifications and device
    /// information, an ActivityTrackerProvider over the logger) building PT-301's nodes from the node data the reference
    /// providers give: a top-level menu (TopLevelMenuReferenceProvider) and parameters (VariableReferenceProviderUtility,
    /// as ReferenceProvider builds a menu's variables).
    /// </summary>
    public class NodeFactoryTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;
        private readonly NodeFactory _factory;

        public NodeFactoryTests(DeviceFixture device)
        {
            _device = device;
            // If the fixture failed to create the device, every test stops here with the creation
            // status as its message, not later with an unrelated error.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
            _factory = new NodeFactory(_device.Stack.Logger, _device.Stack.Notifications, null, new ActivityTrackerProvider(_device.Stack.Logger), _device.Stack.DeviceInformation);
        }

        /// <summary>
        /// Create uses only the reference's NodeInfo: its NodeType picks the factory handler, and
        /// its browse name and data become the node data.
        /// </summary>
        private BaseNode Create(ReferenceInfo reference) =>
            _factory.CreateNode(reference.NodeInfo.NodeType, DeviceFixture.Data(reference.NodeInfo.BrowseName, reference.NodeInfo.Data));

        /// <summary>A parameter's node as ReferenceProvider builds a menu's variable: its kind from the VariableType attribute.</summary>
        private BaseNode Parameter(string name)
        {
            var context = DeviceFixture.NewContext();
            // The ParameterSetNode exists only to look the parameter up by name; its
            // TopologyElement is the fixture's workspace.
            var parameterSet = new ParameterSetNode(DeviceFixture.Data("ParameterSet", new Dictionary<string, object> { { "TopologyElement", _device.Workspace } }), null, new ReferenceProviderManager(), null);
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(parameterSet, name, context);
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.ToString());
            // The variable-type attribute decides which variable node class is created, so it has
            // to be read before the reference is built.
            var status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(_device.Manager, _device.Workspace.WorkspaceHandle, parameter.Parameter, context, out var variableType);
            Assert.True(status.IsSuccessful, status.ToString());
            // The reference is built as a HasComponent reference, the way a menu's variable is.
            // The variable type read above goes into its node data.
            status = VariableReferenceProviderUtility.TryBuildVariableReference(parameter.Parameter, _device.Manager, _device.Device, _device.Workspace.WorkspaceHandle, name,
                false, false, false, typeof(HasComponent), variableType, out var reference);
            Assert.True(status.IsSuccessful, status.ToString());
            return Create(reference);
        }

        [Fact]
        public void ADevicesParameters_AreBuiltAsTheVariableNodesOfTheirKinds()
        {
            // Each kind comes from the variable-type attribute: tag gives a string node, pressure
            // an arithmetic node and device_type an enumerated node.
            var tag = Assert.IsType<StringVariableNode>(Parameter("tag"));
            Assert.IsType<ArithmeticVariableNode>(Parameter("pressure"));
            Assert.IsType<EnumeratedVariableNode>(Parameter("device_type"));

            // The manager, device and workspace handle passed to TryBuildVariableReference reach
            // the node unchanged; the manager and device are the same instances.
            Assert.False(tag.IsUnderReview);
            Assert.Equal(typeof(ParameterUidGenerator), tag.BookmarkGeneratorType);
            Assert.Same(_device.Manager, tag.ConfigurationManager);
            Assert.Same(_device.Device, tag.AccessControlNode);
            Assert.Equal(_device.Workspace.WorkspaceHandle, tag.WorkspaceHandle);
        }

        [Fact]
        public void EachNodeGetsItsOwnProviderManagers_AnUnknownTypeIsRefused_AndATypeIsRegisteredOnce()
        {
            new TopLevelMenuReferenceProvider().TryGetReferenceInfo(_device.Workspace, "device_root_menu", DeviceFixture.NewContext(), out var menuReference);
            var first = Create(menuReference);
            var second = Create(menuReference);

            // Two nodes built from one reference must not share reference or attribute services,
            // so providers added to one never show up on the other.
            Assert.NotSame(first.ReferenceService(), second.ReferenceService());
            Assert.NotSame(first.AttributeService(), second.AttributeService());
            // CreateNode looks the requested type up in its handler table. VariableNode is not a
            // key there, so the lookup throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => _factory.CreateNode(typeof(VariableNode), DeviceFixture.Data("tag", menuReference.NodeInfo.Data)));
            // TopLevelFunctionalGroupNode already has a handler, so registering a second one
            // throws ArgumentException; the lambda is never called.
            Assert.Throws<ArgumentException>(() => _factory.RegisterHandler(typeof(TopLevelFunctionalGroupNode), (data, builder, addressSpace) => null));
        }
    }
}

/*
 * Checks VariableAliasReferenceProvider against a real online configuration of the simulated HART
 * device PT-301. One HartDeviceFixture is shared by every test in the class. It creates the
 * configuration and links three nodes through their node data: the set points at a non-edit
 * workspace, the workspace holds the view and the device workspace handle, and the view holds the
 * configuration manager. The tests list the aliases the provider builds from the set and look
 * single aliases up by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Aliasing;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>
    /// DeviceHost's stack as it ships (the simulated HART device PT-301, the configuration engine with DeviceHost's host
    /// services), PT-301's online configuration as a host makes it, and the device's critical-parameter set node over it
    /// (its view, its device workspace, the set), built from node data as the node factory builds them.
    /// </summary>
    public sealed class HartDeviceFixture : HostRigs.StartedDeviceStack
    {
        public HartDeviceFixture()
            : base("InformationModelBootstrap.Tests")
        {
            // The creation status is not checked here; the first test asserts it, so a failed
            // configuration appears as that test's failure message.
            Created = Stack.ConfigurationFactory.CreateConfiguration(new CreateConfigurationSpecifier(new DeviceOnlineView(new SystemId("PT-301")), Context, new ActionConfigureCallback(), null));
            // The view's data holds the created configuration manager and a null access-control
            // node.
            var view = new OnlineViewNode(Data("View", ("ConfigurationManager", Created.ConfigurationManager), ("AccessControlNode", null)), null, new ReferenceProviderManager(), null);
            // The workspace's data holds the view and the handle of the device workspace; the
            // set's data then refers to the workspace as TopologyElement.
            var workspace = new NonEditWorkspaceNode(Data("Current", ("ViewNodeKey", view), ("WorkspaceId", Created.ConfigurationManager.GetWorkspaceHandle(WorkspaceId.Device)),
                ("ReferenceIdentifierKey", null)), null, new ReferenceProviderManager(), null);
            CriticalParameters = new CriticalParameterSetNode(Data("CriticalParameterSet", ("TopologyElement", workspace)), null, new ReferenceProviderManager(), null);
        }

        /// <summary>
        /// One operator context is used for creation and for every call the tests make.
        /// </summary>
        public CallContext Context { get; } = new CallContext(new UserContext("operator"), "en", 0, "operator");

        public CreateConfigurationResult Created { get; }

        public CriticalParameterSetNode CriticalParameters { get; }

        /// <summary>
        /// Each fixture node gets its name as id and browse name under /Objects/DeviceSet/PT-301;
        /// the key-value pairs become its data dictionary, and a repeated key would make
        /// ToDictionary throw.
        /// </summary>
        private static NodeData Data(string name, params (string Key, object Value)[] data) => new NodeData
        {
            NodeId = new NodeId(name), BrowseName = name, BrowsePath = "/Objects/DeviceSet/PT-301/" + name,
            Data = data.ToDictionary(d => d.Key, d => d.Value)
        };

        /// <summary>
        /// Disposes the configuration manager only if creation got that far and the manager is
        /// disposable.
        /// </summary>
        protected override void BeforeShutdown() => (Created?.ConfigurationManager as IDisposable)?.Dispose();
    }

    public class CriticalParameterAliasTests : IClassFixture<HartDeviceFixture>
    {
        private readonly HartDeviceFixture _device;
        private readonly VariableAliasReferenceProvider _provider;

        public CriticalParameterAliasTests(HartDeviceFixture device)
        {
            _device = device;
            // A new provider is built for each test over the shared fixture, with an empty list of
            // reference node types and the stack's logger.
            _provider = new VariableAliasReferenceProvider(new ParameterBrowsePathBuilder(new IReferenceNodeTypes[0], _device.Stack.Logger), new DotNetWrapper());
        }

        [Fact]
        public void CriticalParameterAliases_OfTheHartDevice_AreNamedByIndexAndCarryTheParametersBrowsePath()
        {
            Assert.True(_device.Created.Status.IsSuccessful, "PT-301's configuration: " + _device.Created.Status.StatusData);

            // The sequence is materialised into a list so it can be checked several times.
            var aliases = _provider.GetAllReferenceInfos(_device.CriticalParameters, _device.Context, new NullFilter()).ToList();

            // Aliases are named by position, "0" to "2", in list order.
            Assert.Equal(new[] { "0", "1", "2" }, aliases.Select(a => a.NodeInfo.BrowseName));
            Assert.All(aliases, a => Assert.Equal(typeof(VariableAliasNode), a.NodeInfo.NodeType));
            // The paths are compared after sorting, so their order is not checked, only that all
            // three parameters are present.
            Assert.Equal(new[] { "/pv_unit", "/upper_range_value", "/lower_range_value" }.OrderBy(p => p),
                aliases.Select(a => (string)a.NodeInfo.Data["RelativeBrowsePathKey"]).OrderBy(p => p));
            // Every alias carries the same configuration manager instance that the fixture
            // created.
            Assert.All(aliases, a => Assert.Same(_device.Created.ConfigurationManager, a.NodeInfo.Data["ConfigurationManager"]));
        }

        [Fact]
        public void CriticalParameterAlias_ByIndex_ResolvesThatParameter_AndAnIndexOutOfRangeIsAWarningNotAnException()
        {
            var all = _provider.GetAllReferenceInfos(_device.CriticalParameters, _device.Context, new NullFilter()).ToList();

            // Name "1" resolves to the second entry of the full list, so a lookup by index agrees
            // with the enumeration order.
            var found = _provider.TryGetReferenceInfo(_device.CriticalParameters, "1", _device.Context, out var second);
            Assert.True(found.IsSuccessful);
            Assert.Equal("1", second.NodeInfo.BrowseName);
            Assert.Equal(all[1].NodeInfo.Data["RelativeBrowsePathKey"], second.NodeInfo.Data["RelativeBrowsePathKey"]);

            // A name past the end, a negative one and a non-numeric one all give a Warning with
            // InvalidBrowseName and a null out value, not an exception.
            foreach (var name in new[] { "3", "-1", "pv_unit" })
            {
                var status = _provider.TryGetReferenceInfo(_device.CriticalParameters, name, _device.Context, out var none);
                Assert.False(status.IsSuccessful);
                Assert.Equal(StatusType.Warning, status.StatusType);
                Assert.Equal(StatusCodes.InformationModelStatus.InvalidBrowseName, status.StatusData);
                Assert.Null(none);
            }
        }
    }
}

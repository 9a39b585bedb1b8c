/*
 * Checks the browse paths built for device parameters. A parameter is found by name through a
 * parameter set node bound to the fixture's workspace. Its reference identifier then goes to
 * ParameterBrowsePathBuilder in one of two ways: with the device view and configuration manager,
 * for the absolute edit path, or with the ancestors the configuration manager returns, for the
 * relative path. All tests share one DeviceFixture, whose creation must have succeeded.
 */
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.InformationModel.Fdi;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// Browse paths of the HART device's parameters (108's ParameterBrowsePathBuilder over the configuration engine's
    /// parameter ancestors), as the commit results and the critical-parameter aliases name them.
    /// </summary>
    public class BrowsePathTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;

        public BrowsePathTests(DeviceFixture device)
        {
            _device = device;
            // Failing here reports the creation status text, instead of a later and less clear
            // failure in a lookup.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        private DdItemReferenceIdentifier Parameter(string name)
        {
            // A fresh parameter set node per lookup; its node data carries only the workspace as
            // topology element, which is all GetParameterByName needs here.
            var set = new Velledex.CCS.InformationModel.Fdi.Nodes.ParameterSetNode(
                DeviceFixture.Data("ParameterSet", new System.Collections.Generic.Dictionary<string, object> { { "TopologyElement", _device.Workspace } }),
                null, new Velledex.CCS.InformationModel.Framework.Core.ReferenceProviderManager(), null);
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(set, name, DeviceFixture.NewContext());
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.ToString());
            // The cast throws if the found parameter's identifier is not a DD item reference
            // identifier, so a mismatch fails the test here.
            return (DdItemReferenceIdentifier)parameter.Parameter.Identifier;
        }

        [Fact]
        public void EditBrowsePath_OfAParameter_IsUnderTheDevicesViewInTheDeviceSet()
        {
            var builder = new ParameterBrowsePathBuilder(new IReferenceNodeTypes[0], _device.Stack.Logger);

            // The parameter identifier goes in as a one-element array; one path comes back per
            // identifier.
            var paths = builder.GetEditBrowsePaths(_device.View, _device.Manager, DeviceFixture.NewContext(), new[] { Parameter("pressure") });

            // The expected path runs Objects, DeviceSet, device name, Online/Edit, ParameterSet,
            // then the parameter's name.
            Assert.Equal(new[] { "/Objects/DeviceSet/PT-301/Online/Edit/ParameterSet/pressure" }, paths);
        }

        [Fact]
        public void RelativeBrowsePath_OfAParameter_IsItsName()
        {
            // Ancestors are looked up in the fixture workspace's handle; the status is checked
            // before its references are used.
            var ancestors = ConfigurationSynchronousWrapper.GetParameterAncestors(_device.Manager, Parameter("upper_range_value"), DeviceFixture.NewContext(), _device.Workspace.WorkspaceHandle);
            Assert.True(ancestors.Status.IsSuccessful, ancestors.Status.ToString());

            // For a parameter directly in the set, the relative path is only "/" plus its name.
            Assert.Equal("/upper_range_value", new ParameterBrowsePathBuilder(new IReferenceNodeTypes[0], _device.Stack.Logger).BuildRelativeBrowsePath(ancestors.References));
        }
    }
}

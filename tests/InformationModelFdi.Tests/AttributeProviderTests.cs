/*
 * Tests attribute providers against the shared device fixture, each test building its own provider
 * and nodes. Parameter looks a parameter up by name through the synchronous wrapper. It then wraps
 * the result in a record node that carries the configuration reference, the manager, the workspace
 * handle for the chosen workspace and the device as access-control node. End turns each Begin/End
 * pair into a blocking call. The write test takes the device lock, then enters edit mode, and in
 * its finally block aborts edit mode and then unlocks, so the shared fixture is not left locked or
 * in edit mode for later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// Attribute providers of a parameter of PT-301 over the configuration engine: the Value attribute
    /// (ValueAttributeProvider3), whose writes outside the edit workspace need the device lock and whose refused writes come
    /// back with the configuration's status; and the configuration attributes (ConfigurationAttributeProvider, through
    /// RangeAttributeProvider), read under the provider's names.
    /// </summary>
    public class AttributeProviderTests : IClassFixture<DeviceFixture>
    {
        /// <summary>
        /// Shared across every test in the class through xUnit's class fixture, so lock and
        /// edit-mode state left by one test would be seen by the next.
        /// </summary>
        private readonly DeviceFixture _device;

        public AttributeProviderTests(DeviceFixture device)
        {
            _device = device;
            // Fails each test at once if the fixture could not create the configuration, with the
            // creation status as the message, so later lookups do not fail without a clear cause.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>
        /// Blocks until the Begin call completes: the callback sets the event, and the assertion
        /// accepts either the event firing within the fixture timeout or the result already
        /// reporting completion. If neither holds, the assertion throws and end is never called.
        /// </summary>
        private static T End<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            // The async state passed is always null; the callback ignores its argument because the
            // returned IAsyncResult is kept in pending.
            var pending = begin(_ => done.Set(), null);
            Assert.True(done.Wait(DeviceFixture.Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }

        /// <summary>A configuration reference node of the named parameter in the given workspace.</summary>
        private INode Parameter(string name, WorkspaceId workspace, CallContext context)
        {
            // The parameter set is given only the fixture workspace as its topology element, with
            // null for its other constructor arguments.
            var parameterSet = new ParameterSetNode(DeviceFixture.Data("ParameterSet", new Dictionary<string, object> { { "TopologyElement", _device.Workspace } }), null, new ReferenceProviderManager(), null);
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(parameterSet, name, context);
            // Stops here if the name is not a parameter of the device, so a failure points at the
            // lookup rather than at the provider call that follows.
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.ToString());
            // The workspace handle is taken from the manager for the workspace asked, so the same
            // parameter can be addressed in the device or the edit workspace; the node keeps the
            // parameter set's browse path.
            return new RecordNode(DeviceFixture.Data(name, new Dictionary<string, object>
            {
                { "ConfigurationReference", parameter.Parameter },
                { "ConfigurationManager", _device.Manager },
                { "WorkspaceId", _device.Manager.GetWorkspaceHandle(workspace) },
                { "AccessControlNode", _device.Device },
            }, parameterSet.BrowsePath), null, new ReferenceProviderManager(), null);
        }

        [Fact]
        public void Write_OutsideTheEditWorkspaceNeedsTheLock_AndARefusedWriteCarriesTheConfigurationsStatus()
        {
            var owner = DeviceFixture.NewContext();
            var provider = new ValueAttributeProvider3(null, _device.Stack.Logger);

            var device = Parameter("upper_range_value", WorkspaceId.Device, owner);
            // Without the lock, a write to the device workspace throws synchronously from
            // BeginWriteAttribute, so no callback is passed and End is never reached.
            var unlocked = Assert.Throws<StatusException>(() => provider.BeginWriteAttribute(new NodeRequest(device, "Value", 300.0f, owner), null, null));
            Assert.Equal(InformationModelStatus.InvalidOperation, unlocked.Status.StatusData);

            // Lock first, then edit mode; the finally block undoes them in reverse order.
            Assert.True(End((cb, s) => _device.Device.BeginLock(owner, cb, s), _device.Device.EndLock).IsSuccessful);
            Assert.True(End((cb, s) => _device.Device.BeginEnterEditMode(owner, cb, s), _device.Device.EndEnterEditMode).IsSuccessful);
            try
            {
                var edit = Parameter("upper_range_value", WorkspaceId.Edit, owner);
                // The configuration refuses 1000.0. The refusal is not thrown but returned as a
                // result that keeps the attribute name and has a failed status whose data is the
                // configuration's own status code.
                var refused = End((cb, s) => provider.BeginWriteAttribute(new NodeRequest(edit, "Value", 1000.0f, owner), cb, s), provider.EndWriteAttribute);
                Assert.Equal("Value", refused.AttributeName);
                Assert.NotNull(refused.Status);
                Assert.False(refused.Status.IsSuccessful);
                Assert.IsType<ConfigurationStatusCode>(refused.Status.StatusData);

                // The same 300.0 that was refused in the device workspace is accepted here, once
                // the lock and edit mode are held.
                var written = End((cb, s) => provider.BeginWriteAttribute(new NodeRequest(edit, "Value", 300.0f, owner), cb, s), provider.EndWriteAttribute);
                Assert.True(written.Status.IsSuccessful, written.Status.StatusData?.ToString());
            }
            finally
            {
                // Aborting rather than exiting edit mode drops the 300.0 written above, so the
                // shared device is not left changed.
                End((cb, s) => _device.Device.BeginAbortEditMode(owner, cb, s), _device.Device.EndAbortEditMode);
                End((cb, s) => _device.Device.BeginUnlock(owner, cb, s), _device.Device.EndUnlock);
            }
        }

        [Fact]
        public void ResourceImage_LabelAndHelp_AreReadWithoutAValue()
        {
            // The image node gets only an image path key and a system id, with no configuration
            // reference.
            var image = new Velledex.CCS.InformationModel.Fdi.Nodes.ResourceImageNode(DeviceFixture.Data("ResourceDeviceIcon", new Dictionary<string, object>
            {
                { "ResourceImagePathKey", "icon.png" },
                { "SystemId", new SystemId(DeviceFixture.DeviceName) },
            }), null, new ReferenceProviderManager(), null);
            var provider = new ResourceImageAttributeProvider(null);
            // Label and Help are asked for alongside ImagePath; each must succeed, but only
            // ImagePath carries a value.
            var names = new List<string> { "ImagePath", "Label", "Help" };

            var results = End((cb, s) => provider.BeginReadAttributes(new InternalReadSpecifier(image, names, DeviceFixture.NewContext(), new SystemId(DeviceFixture.DeviceName), null), cb, s), provider.EndReadAttributes).ToList();

            // Results must come back in the order the names were asked, which the index checks
            // below rely on.
            Assert.Equal(names, results.Select(r => r.AttributeName));
            Assert.All(results, r => Assert.True(r.Status.IsSuccessful, r.AttributeName + ": " + r.Status.StatusData));
            Assert.Equal("icon.png", results[0].AttributeValue);
            Assert.Null(results[1].AttributeValue);
            Assert.Null(results[2].AttributeValue);
        }

        [Fact]
        public void ConfigurationAttributes_AreReadUnderTheProvidersNames()
        {
            var context = DeviceFixture.NewContext();
            var node = Parameter("pressure", WorkspaceId.Device, context);
            var provider = new RangeAttributeProvider(null, _device.Stack.Logger);
            var names = new List<string> { "Label", "ListOfRanges" };

            // Results are keyed by attribute name, so the checks below do not depend on the order
            // the provider returns them.
            var results = End((cb, s) => provider.BeginReadAttributes(new InternalReadSpecifier(node, names, context, new SystemId(DeviceFixture.DeviceName), null), cb, s), provider.EndReadAttributes)
                .ToDictionary(r => r.AttributeName);

            // Both name lists are sorted, so only the set of names is compared.
            Assert.Equal(names.OrderBy(n => n), results.Keys.OrderBy(n => n));
            Assert.All(results.Values, r => Assert.True(r.Status.IsSuccessful, r.AttributeName + ": " + r.Status.StatusData));
            Assert.Equal("Pressure", results["Label"].AttributeValue?.ToString());
            // ListOfRanges is cast to a plain IEnumerable, which checks that at least one range
            // comes back whatever its element type.
            Assert.NotEmpty((System.Collections.IEnumerable)results["ListOfRanges"].AttributeValue);
            // Value is not one of this provider's names, so BeginReadAttributes throws
            // ArgumentException at once instead of returning a failed result.
            Assert.Throws<ArgumentException>(() => provider.BeginReadAttributes(new InternalReadSpecifier(node, new List<string> { "Value" }, context, new SystemId(DeviceFixture.DeviceName), null), null, null));
        }
    }
}

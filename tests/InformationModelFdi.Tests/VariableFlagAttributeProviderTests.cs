/*
 * Tests attribute providers whose answers come from flags in a node's data or from device-wide
 * configuration, not from a single configuration attribute. Parameter builds an
 * ArithmeticVariableNode with the IsUnderReview and ParamUseValidtyForVisibilityKey entries a
 * reference provider would write. Passing configured false leaves out the ConfigurationManager, so
 * a successful read then proves the answer came from the node data alone. Read and End drive a
 * provider's asynchronous read to a single result. Subscription builds the NodeConfiguration a
 * subscribe call takes, with a publisher that discards every update. Each test checks the value a
 * read returns and, where subscribing is tried, the status code it gives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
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
    /// Attribute providers of a parameter of PT-301 whose answer depends on the node or on the device's configuration
    /// rather than on one configuration attribute: Validity and Visibility of a variable whose validity decides its
    /// visibility, Handling of a variable under review, CanDownload and IsLoopWarningVariable (worked out from the
    /// device's no_download_ collections and loop_warning_variables array), and a DD template's DdInformation.
    /// Each provider is made as 131's AttributeProviderFactory makes it.
    /// </summary>
    public class VariableFlagAttributeProviderTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;

        public VariableFlagAttributeProviderTests(DeviceFixture device)
        {
            _device = device;
            // Stops every test with the creation status if the fixture could not create PT-301.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>
        /// Starts the call with a signalling callback and waits up to DeviceFixture.Timeout,
        /// accepting a call that has finished even if the wait ran out. It then calls end, whose
        /// exceptions reach the test.
        /// </summary>
        private static T End<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            var pending = begin(_ => done.Set(), null);
            Assert.True(done.Wait(DeviceFixture.Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }

        /// <summary>
        /// Every PublishResult is dropped: these tests check only what BeginSubscribe/EndSubscribe
        /// return, never any published updates.
        /// </summary>
        private sealed class Publishing : IConfigurationPublishing
        {
            public void Publish(PublishResult result)
            {
            }
        }

        /// <summary>
        /// Each subscription is made for the fixture device's system id and the named attribute,
        /// with the stack's device information.
        /// </summary>
        private NodeConfiguration Subscription(string attribute, CallContext context) =>
            new NodeConfiguration(new SystemId(DeviceFixture.DeviceName), attribute, 1000, context, new Publishing(), null, _device.Stack.DeviceInformation);

        /// <summary>
        /// The lookup goes through a throwaway ParameterSetNode over the fixture's workspace. A
        /// failed lookup fails the test with the configuration's status.
        /// </summary>
        private Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference ParameterReference(string name, CallContext context)
        {
            var parameterSet = new ParameterSetNode(DeviceFixture.Data("ParameterSet", new Dictionary<string, object> { { "TopologyElement", _device.Workspace } }), null, new ReferenceProviderManager(), null);
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(parameterSet, name, context);
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.ToString());
            return parameter.Parameter;
        }

        /// <summary>
        /// A variable node of the named parameter with the flags a reference provider writes into its node data; without
        /// configuration, the node has no configuration manager to ask.
        /// </summary>
        private VariableNode Parameter(string name, CallContext context, bool underReview = false, bool validityForVisibility = false, bool configured = true)
        {
            // The workspace handle is always the Device workspace's, and ParamNoMethodsKey is
            // always false. Only review, the validity-for-visibility flag and the presence of a
            // manager vary.
            return new ArithmeticVariableNode(DeviceFixture.Data(name, new Dictionary<string, object>
            {
                { "ConfigurationReference", ParameterReference(name, context) },
                { "ConfigurationManager", configured ? _device.Manager : null },
                { "WorkspaceId", _device.Manager.GetWorkspaceHandle(WorkspaceId.Device) },
                { "AccessControlNode", _device.Device },
                { "IsUnderReview", underReview },
                { "ParamNoMethodsKey", false },
                { "ParamUseValidtyForVisibilityKey", validityForVisibility },
            }, "/ParameterSet"), null, new ReferenceProviderManager(), null);
        }

        /// <summary>
        /// Any single attribute name can be read; Single asserts that exactly one result came back.
        /// </summary>
        private AttributeReadResult Read(IAttributeProvider provider, INode node, string attribute, CallContext context) =>
            End((cb, s) => provider.BeginReadAttributes(new InternalReadSpecifier(node, new List<string> { attribute }, context, new SystemId(DeviceFixture.DeviceName), null), cb, s), provider.EndReadAttributes).Single();

        [Fact]
        public void Validity_OfAVariableWhoseValidityDecidesItsVisibility_ReadsValid_AndIsNotSubscribed()
        {
            var context = DeviceFixture.NewContext();
            var provider = new ValidityAttributeProvider(new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger);

            // The node has the validity-for-visibility flag and no manager, so the provider
            // answers valid (true) from the flag without asking the configuration.
            var flagged = Parameter("pressure", context, validityForVisibility: true, configured: false);
            var valid = Read(provider, flagged, "Validity", context);
            Assert.True(valid.Status.IsSuccessful);
            Assert.Equal(true, valid.AttributeValue);
            // Subscribing to that flagged node is refused with OperationFailed and no state, which
            // leaves nothing to unsubscribe.
            var refused = End((cb, s) => provider.BeginSubscribe(flagged, Subscription("Validity", context), cb, s), provider.EndSubscribe);
            Assert.False(refused.GetStatus().IsSuccessful);
            Assert.Equal(StatusCodes.CommonStatus.OperationFailed, refused.GetStatus().StatusData);
            Assert.Null(refused.GetState());

            // Without the flag and with a manager, Validity comes from the configuration; the test
            // asserts only that it is a bool.
            var plain = Read(provider, Parameter("pressure", context), "Validity", context);
            Assert.True(plain.Status.IsSuccessful, plain.Status.StatusData?.ToString());
            Assert.IsType<bool>(plain.AttributeValue);
        }

        [Fact]
        public void Visibility_OfAVariableWhoseValidityDecidesItsVisibility_ReadsVisible_AndIsSubscribedThroughTheConfigurationsValidity()
        {
            var context = DeviceFixture.NewContext();
            var provider = new VisibilityAttributeProvider(new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger);
            // The flag alone makes Visibility read true, with no manager to ask.
            Assert.Equal(true, Read(provider, Parameter("pressure", context, validityForVisibility: true, configured: false), "Visibility", context).AttributeValue);

            // This node is flagged and configured as well, so the subscription goes on to the
            // configuration's Validity.
            var flagged = Parameter("pressure", context, validityForVisibility: true);

            // PT-301's pressure is always valid: the configuration has nothing to watch and refuses the Validity
            // subscription; its answer comes back unchanged, with nothing to unsubscribe.
            var subscribed = End((cb, s) => provider.BeginSubscribe(flagged, Subscription("Visibility", context), cb, s), provider.EndSubscribe);
            // The configuration's NotSubscribable is passed back unchanged, with a null state.
            Assert.Equal(StatusCodes.CommonStatus.NotSubscribable, subscribed.GetStatus().StatusData);
            Assert.Null(subscribed.GetState());
        }

        [Fact]
        public void Handling_OfAVariableUnderReview_IsShow_OtherwiseTheConfigurations()
        {
            var context = DeviceFixture.NewContext();
            var provider = new HandlingAttributeProvider(new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger);

            // A node under review reads Show with no manager at all, so the review flag decides
            // the answer by itself.
            var reviewed = Read(provider, Parameter("pressure", context, underReview: true, configured: false), "Handling", context);
            Assert.True(reviewed.Status.IsSuccessful);
            Assert.Equal(AttributeHandlingEnum.Show, reviewed.AttributeValue);

            // When the node is not under review, the configuration's handling is returned, and for
            // pressure that is not Show.
            var plain = Read(provider, Parameter("pressure", context), "Handling", context);
            Assert.True(plain.Status.IsSuccessful, plain.Status.StatusData?.ToString());
            Assert.NotEqual(AttributeHandlingEnum.Show, plain.AttributeValue);
        }

        [Fact]
        public void CanDownload_OfAParameterNoNoDownloadCollectionLists_IsTrue_AndThereIsNothingToWatch()
        {
            var context = DeviceFixture.NewContext();
            var provider = new CanDownloadAttributeProvider(new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger);
            var node = Parameter("pressure", context);

            // Pressure is in none of the device's no_download_ collections, so CanDownload reads
            // true.
            var read = Read(provider, node, "CanDownload", context);
            Assert.True(read.Status.IsSuccessful, read.Status.StatusData?.ToString());
            Assert.Equal(true, read.AttributeValue);

            // Subscribing returns NoData, because there are no download restrictions to watch.
            var subscribed = End((cb, s) => provider.BeginSubscribe(node, Subscription("CanDownload", context), cb, s), provider.EndSubscribe);
            Assert.Equal(StatusCodes.CommonStatus.NoData, subscribed.GetStatus().StatusData);
        }

        [Fact]
        public void IsLoopWarningVariable_OfADeviceWithoutLoopWarningVariables_IsFalse()
        {
            var context = DeviceFixture.NewContext();
            var provider = new LoopWarningAttributeProvider(new PublishHandlerFactory(_device.Stack.Logger));

            // The device has no loop_warning_variables, so the result is false under the requested
            // name; only the name and value are asserted.
            var read = Read(provider, Parameter("pressure", context), "IsLoopWarningVariable", context);
            Assert.Equal("IsLoopWarningVariable", read.AttributeName);
            Assert.Equal(false, read.AttributeValue);
        }

        [Fact]
        public void DdInformation_OfADdTemplate_IsTheDevicesHeaderAndItsShortDdPath()
        {
            var context = DeviceFixture.NewContext();
            // The provider reads the device's header and short DD path from the stack's packages.
            var provider = new DdInformationAttributeProvider(_device.Stack.Packages);
            // The template node wraps pressure's configuration reference under the /DdTemplateSet
            // browse path.
            var template = new DdTemplateNode(DeviceFixture.Data("Template", new Dictionary<string, object>
            {
                { "ConfigurationReference", ParameterReference("pressure", context) },
                { "ConfigurationManager", _device.Manager },
                { "WorkspaceId", _device.Manager.GetWorkspaceHandle(WorkspaceId.Device) },
                { "AccessControlNode", _device.Device },
            }, "/DdTemplateSet"), null, new ReferenceProviderManager(), null);

            var read = Read(provider, template, "DdInformation", context);

            Assert.True(read.Status.IsSuccessful, read.Status.StatusData?.ToString());
            var information = Assert.IsType<DdInformation>(read.AttributeValue);
            Assert.NotNull(information.HeaderInformation);
            // The short path must equal what the packages report for the device's system id. The
            // following NotNull rules out a match where both sides are null.
            Assert.Equal(_device.Stack.Packages.GetShortDdPath(new SystemId(DeviceFixture.DeviceName)).Path, information.ShortDdPath);
            Assert.NotNull(information.ShortDdPath);
        }
    }
}

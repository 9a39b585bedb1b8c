/*
 * Tests action-list attribute providers against the device held by DeviceFixture. Each test builds
 * an ArithmeticVariableNode for a named parameter, reads or subscribes an action-list attribute
 * through a provider, and compares the outcome with what ConfigurationSynchronousWrapper gets
 * directly from the configuration. End turns each Begin and End pair into a blocking call. The
 * first test checks that a provider serves only its own attribute name and mirrors the
 * configuration's status. The second checks that a node flagged as under review yields empty lists
 * and refuses subscriptions.
 */
extern alias core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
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
    /// The action-list attributes of a variable of PT-301 (PreEditActionsProvider, PostEditActionsProvider,
    /// RefreshActionsAttributeProvider over ActionAttributeProvider), read and subscribed through the configuration engine;
    /// a variable under review has no action lists.
    /// </summary>
    public class ActionAttributeProviderTests : IClassFixture<DeviceFixture>
    {
        private readonly DeviceFixture _device;

        public ActionAttributeProviderTests(DeviceFixture device)
        {
            _device = device;
            // Every test needs the device the fixture created; if creation failed, the failure
            // status becomes the assertion message.
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>
        /// Discards published results; subscriptions only need a target to publish to.
        /// </summary>
        private sealed class Publishing : IConfigurationPublishing
        {
            public void Publish(PublishResult publishResult)
            {
            }
        }

        /// <summary>
        /// Runs begin with a callback that sets an event and passes null as the state. It then
        /// waits up to DeviceFixture.Timeout and accepts either the signal or IsCompleted before
        /// calling end on the result. If neither happens in time, the test fails.
        /// </summary>
        private static T End<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            var pending = begin(_ => done.Set(), null);
            Assert.True(done.Wait(DeviceFixture.Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }

        /// <summary>A variable node of the named parameter, with the flags a variable reference provider gives it.</summary>
        private ArithmeticVariableNode Variable(string name, CallContext context, bool underReview)
        {
            // A ParameterSetNode over the fixture's workspace, built only to look the parameter up
            // by name; its builder and attribute provider manager are null.
            var parameterSet = new ParameterSetNode(DeviceFixture.Data("ParameterSet", new Dictionary<string, object> { { "TopologyElement", _device.Workspace } }), null, new ReferenceProviderManager(), null);
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(parameterSet, name, context);
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.ToString());
            // The node data carries the configuration reference, the manager, the device workspace
            // handle, the access-control node and the under-review flag, and the node sits under
            // the parameter set's browse path.
            return new ArithmeticVariableNode(DeviceFixture.Data(name, new Dictionary<string, object>
            {
                { "ConfigurationReference", parameter.Parameter },
                { "ConfigurationManager", _device.Manager },
                { "WorkspaceId", _device.Manager.GetWorkspaceHandle(WorkspaceId.Device) },
                { "AccessControlNode", _device.Device },
                { "IsUnderReview", underReview },
                { "ParamNoMethodsKey", false },
                { "ParamUseValidtyForVisibilityKey", false },
            }, parameterSet.BrowsePath), null, new ReferenceProviderManager(), null);
        }

        /// <summary>
        /// A subscription request for one attribute of the fixture's device, publishing to a sink
        /// that discards results.
        /// </summary>
        private NodeConfiguration Subscription(string attribute, CallContext context) =>
            new NodeConfiguration(new SystemId(DeviceFixture.DeviceName), attribute, 1000, context, new Publishing(), null, _device.Stack.DeviceInformation);

        /// <summary>
        /// A read request for one attribute of the node on the fixture's device.
        /// </summary>
        private static InternalReadSpecifier Read(INode node, string attribute, CallContext context) =>
            new InternalReadSpecifier(node, new List<string> { attribute }, context, new SystemId(DeviceFixture.DeviceName), null);

        [Fact]
        public void AnActionList_IsReadAndSubscribedThroughTheConfiguration_UnderTheProvidersOwnName()
        {
            var context = DeviceFixture.NewContext();
            var node = Variable("upper_range_value", context, false);
            // The SubscriptionRegistry comes from the core assembly through the extern alias, and
            // each provider gets its own.
            var provider = new PostEditActionsProvider(new PublishHandlerFactory(_device.Stack.Logger), new core::SubscriptionRegistry(), _device.Stack.Logger);

            // What the configuration answers for the variable's post-edit action list (PT-301's description gives none).
            var expected = ConfigurationSynchronousWrapper.TryGetChildren(node, context, node.ConfigurationReference, AttributeKeyword.PostEditActions, out var children);
            // One requested name yields exactly one result, so Single fails on anything else.
            var read = End((cb, s) => provider.BeginReadAttributes(Read(node, "PostEditActions", context), cb, s), provider.EndReadAttributes).Single();
            Assert.Equal("PostEditActions", read.AttributeName);
            Assert.Equal(expected.IsSuccessful, read.Status.IsSuccessful);
            Assert.Equal(expected.StatusData, read.Status.StatusData);
            // Only children whose DdItem is an Action are counted. When the read fails, the value
            // must still be a list, empty rather than null, or the cast and Count would throw.
            Assert.Equal(expected.IsSuccessful ? children.Count(c => c.DdItem is Velledex.CCS.Configuration.Interfaces.Items.DDItem.Action) : 0, ((List<NodeId>)read.AttributeValue).Count);

            // Subscribes directly through the configuration to learn whether the provider's
            // subscription should succeed; this direct subscription is removed again below.
            var expectedSubscription = ConfigurationSynchronousWrapper.SubscribeCollectionChange(new SubscribeCollectionChangeSpecifier(new SystemId(DeviceFixture.DeviceName),
                node.ConfigurationReference.Identifier, node.WorkspaceHandle, AttributeKeyword.PostEditActions, 1000, new Publishing(), null, context), _device.Manager);
            var subscribed = End((cb, s) => provider.BeginSubscribe(node, Subscription("PostEditActions", context), cb, s), provider.EndSubscribe);
            Assert.Equal(expectedSubscription.Status.IsSuccessful, subscribed.GetStatus().IsSuccessful);
            if (subscribed.GetStatus().IsSuccessful)
            {
                // A successful subscription keeps one subscription id and the request in its
                // state, and unsubscribing through the provider with that state must succeed.
                Assert.Single(subscribed.GetState().GetResponse().GetSubscriptionIds());
                Assert.NotNull(subscribed.GetState().GetRequest());
                Assert.True(End((cb, s) => provider.BeginUnsubscribe(node, "PostEditActions", subscribed.GetState(), context, cb, s), provider.EndUnsubscribe).GetStatus().IsSuccessful);
                // The direct subscription is separate from the provider's and needs its own
                // unsubscribe.
                ConfigurationSynchronousWrapper.Unsubscribe(new UnsubscribeSpecifier(expectedSubscription.SubscriptionId, context), _device.Manager);
            }
            else
            {
                // A failed subscription passes on the configuration's status unchanged and keeps
                // no state.
                Assert.Equal(expectedSubscription.Status.StatusData, subscribed.GetStatus().StatusData);
                Assert.Null(subscribed.GetState());
            }

            // A PostEditActions provider rejects another attribute name with ArgumentException,
            // thrown from the Begin call itself rather than reported through End.
            Assert.Throws<ArgumentException>(() => provider.BeginReadAttributes(Read(node, "PreEditActions", context), null, null));
            Assert.Throws<ArgumentException>(() => provider.BeginSubscribe(node, Subscription("PreEditActions", context), null, null));
        }

        [Fact]
        public void AVariableUnderReview_HasEmptyActionLists_ThatCannotBeSubscribed()
        {
            var context = DeviceFixture.NewContext();
            // Passing true marks the node as under review.
            var node = Variable("upper_range_value", context, true);
            var publishing = new PublishHandlerFactory(_device.Stack.Logger);
            // Both providers share one publish handler factory, but each gets its own subscription
            // registry.
            var providers = new Dictionary<string, ActionAttributeProvider>
            {
                { "PreEditActions", new PreEditActionsProvider(publishing, new core::SubscriptionRegistry(), _device.Stack.Logger) },
                { "RefreshActions", new RefreshActionsAttributeProvider(publishing, new core::SubscriptionRegistry(), _device.Stack.Logger) },
            };

            foreach (var provider in providers)
            {
                var read = End((cb, s) => provider.Value.BeginReadAttributes(Read(node, provider.Key, context), cb, s), provider.Value.EndReadAttributes).Single();
                Assert.True(read.Status.IsSuccessful, provider.Key + ": " + read.Status.StatusData);
                // Under review, the read succeeds with an empty list instead of asking the
                // configuration.
                Assert.Empty((List<NodeId>)read.AttributeValue);

                var subscribed = End((cb, s) => provider.Value.BeginSubscribe(node, Subscription(provider.Key, context), cb, s), provider.Value.EndSubscribe);
                // Subscribing fails with CommonBadNotSupported and leaves no state to unsubscribe.
                Assert.Equal(CommonStatus.CommonBadNotSupported, subscribed.GetStatus().StatusData);
                Assert.False(subscribed.GetStatus().IsSuccessful);
                Assert.Null(subscribed.GetState());
            }
        }
    }
}

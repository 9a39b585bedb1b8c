/*
 * Tests the bulk-edit cache through the providers that share it. Each test builds a fresh cache,
 * so no marks, subscriptions or registrations carry over between tests. DataSource answers the
 * store's reads from its Marked set, and Client keeps every publish it receives, which the
 * subscription tests inspect. Reads and subscriptions run against the device workspace. A test
 * that writes first takes the device lock and enters edit mode, then aborts edit mode and unlocks
 * in a finally block. The last test drives the cache directly through ISystemReferenceService,
 * with no provider in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Fdi.BulkEdit;
using PublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// The bulk-edit cache as 047 builds it (BulkEditCache over the host's bulk-edit store) and 131 hands it on: to
    /// BulkEditAttributeProvider, whose IsMarkedForBulkTransfer is read from the store while the cache holds no mark, whose
    /// writes outside the edit workspace need the device lock, and whose subscribers are kept in the cache's
    /// marked table and published with their own state; to ValueAttributeProvider2, whose IsModified is read from the
    /// configuration and whose subscribers are kept in the cache's modified table; and, as the ISystemReferenceService, to ModifiedVarListAttributeProvider
    /// (subscribing a device's modified-variable list registers the device in the cache, unsubscribing unregisters it)
    /// and the exit/abort edit-mode activities: the one node registered for a device is told when the device's marks are
    /// dropped (abort edit mode), a newer registration replaces it, and an unregistered device is no longer told.
    /// </summary>
    public class BulkEditCacheTests : IClassFixture<DeviceFixture>
    {
        /// <summary>
        /// Shared by every test in the class; a test that locks the device unlocks it again in a
        /// finally block.
        /// </summary>
        private readonly DeviceFixture _device;

        public BulkEditCacheTests(DeviceFixture device)
        {
            _device = device;
            Assert.True(_device.Created.Status.IsSuccessful, _device.Created.Status.ToString());
        }

        /// <summary>The host's bulk-edit store a test needs: the marked symbols; takes every parameter it is sent.</summary>
        private sealed class DataSource : IBulkEditDataSourceAccess
        {
            /// <summary>
            /// Symbols listed here read as marked, every other symbol as unmarked; tests fill it
            /// through a collection initializer.
            /// </summary>
            public readonly HashSet<string> Marked = new HashSet<string>();

            /// <summary>
            /// Only the symbol name decides the answer; the system id and the reference are
            /// ignored.
            /// </summary>
            public bool GetValue(SystemId systemId, Reference reference, string symbolName) => Marked.Contains(symbolName);

            /// <summary>
            /// Answers true for each key it is sent, so every transfer succeeds and Marked is never
            /// changed by one.
            /// </summary>
            public Dictionary<string, bool> SetValues(SystemId systemId, Dictionary<string, TransferParameterContainer> parameters) =>
                parameters.ToDictionary(p => p.Key, p => true);
        }

        /// <summary>
        /// Waits for the Begin call's callback up to the fixture timeout, accepts a result that
        /// already reports completion, and only then calls end; otherwise the assertion throws
        /// first.
        /// </summary>
        private static T End<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            var done = new ManualResetEventSlim();
            var pending = begin(_ => done.Set(), null);
            Assert.True(done.Wait(DeviceFixture.Timeout) || pending.IsCompleted, "the call did not complete");
            return end(pending);
        }

        /// <summary>
        /// The workspace chosen decides the handle the node carries, so a node for the edit
        /// workspace can be written while one for the device workspace is refused without the lock.
        /// </summary>
        private INode Parameter(string name, WorkspaceId workspace, Velledex.CCS.Common.Contexts.CallContext context)
        {
            var parameterSet = new ParameterSetNode(DeviceFixture.Data("ParameterSet", new Dictionary<string, object> { { "TopologyElement", _device.Workspace } }), null, new ReferenceProviderManager(), null);
            var parameter = ConfigurationSynchronousWrapper.GetParameterByName(parameterSet, name, context);
            Assert.True(parameter.Status.IsSuccessful, parameter.Status.ToString());
            return new RecordNode(DeviceFixture.Data(name, new Dictionary<string, object>
            {
                { "ConfigurationReference", parameter.Parameter },
                { "ConfigurationManager", _device.Manager },
                { "WorkspaceId", _device.Manager.GetWorkspaceHandle(workspace) },
                { "AccessControlNode", _device.Device },
            }, parameterSet.BrowsePath), null, new ReferenceProviderManager(), null);
        }

        /// <summary>A client's publish callback: keeps what it is sent.</summary>
        private sealed class Client : IConfigurationPublishing
        {
            /// <summary>
            /// Kept in arrival order, so a test can index the first publish.
            /// </summary>
            public readonly List<PublishResult> Published = new List<PublishResult>();

            /// <summary>
            /// Appends every publish it gets, with no filtering.
            /// </summary>
            public void Publish(PublishResult publishResult) => Published.Add(publishResult);
        }

        [Fact]
        public void IsMarkedForBulkTransfer_IsReadFromTheHostsStore_AndAWriteOutsideEditNeedsTheLock()
        {
            var context = DeviceFixture.NewContext();
            // Only pressure is marked in the store. The cache starts with no marks, so both reads
            // below are answered from the store.
            var store = new DataSource { Marked = { "pressure" } };
            var provider = new BulkEditAttributeProvider(new BulkEditCache(store, _device.Stack.Logger), store, new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger);
            var names = new List<string> { "IsMarkedForBulkTransfer" };

            // One marked and one unmarked parameter, each read in the device workspace with no
            // lock held; the expected value must match the store's Marked set.
            foreach (var (name, marked) in new[] { ("pressure", true), ("upper_range_value", false) })
            {
                var node = Parameter(name, WorkspaceId.Device, context);
                var read = End((cb, s) => provider.BeginReadAttributes(new InternalReadSpecifier(node, names, context, _device.Device.SystemId, null), cb, s), provider.EndReadAttributes).Single();
                Assert.True(read.Status.IsSuccessful, read.Status.StatusData?.ToString());
                Assert.Equal(marked, read.AttributeValue);
            }

            var device = Parameter("pressure", WorkspaceId.Device, context);
            // The write outside edit mode throws synchronously with
            // InformationModelInvalidOperation, a different code from the InvalidOperation the
            // Value provider gives.
            var unlocked = Assert.Throws<StatusException>(() => provider.BeginWriteAttribute(new NodeRequest(device, "IsMarkedForBulkTransfer", true, context), null, null));
            Assert.Equal(InformationModelStatus.InformationModelInvalidOperation, unlocked.Status.StatusData);
        }

        [Fact]
        public void ASubscriberToIsMarkedForBulkTransfer_GetsItsOwnStateBack_AndCanUnsubscribeOnce()
        {
            var context = DeviceFixture.NewContext();
            var store = new DataSource();
            var provider = new BulkEditAttributeProvider(new BulkEditCache(store, _device.Stack.Logger), store, new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger);
            var node = Parameter("pressure", WorkspaceId.Device, context);
            var client = new Client();

            // The NodeConfiguration carries the client and its state object, and the
            // subscription's publish must return that state unchanged.
            var subscribed = End((cb, s) => provider.BeginSubscribe(node, new NodeConfiguration(_device.Device.SystemId, "IsMarkedForBulkTransfer", 0, context, client, "client state", _device.Stack.DeviceInformation), cb, s), provider.EndSubscribe);

            Assert.True(subscribed.GetStatus().IsSuccessful);
            // One node and one attribute give exactly one subscription id.
            var ids = subscribed.GetState().GetResponse().GetSubscriptionIds().ToList();
            Assert.Single(ids);
            // Exactly one publish has arrived by the time the subscribe completes, carrying the
            // client's state and the id just issued.
            Assert.Equal(new object[] { "client state" }, client.Published.Select(p => p.PublishState));
            Assert.Equal(ids[0], client.Published[0].SubscriptionId);

            // The first unsubscribe removes the entry from the cache's marked table.
            var first = End((cb, s) => provider.BeginUnsubscribe(node, "IsMarkedForBulkTransfer", subscribed.GetState(), context, cb, s), provider.EndUnsubscribe);
            Assert.True(first.GetStatus().IsSuccessful);
            // The same state unsubscribed again finds no entry and returns SubscriptionNotFound
            // instead of succeeding a second time.
            var again = End((cb, s) => provider.BeginUnsubscribe(node, "IsMarkedForBulkTransfer", subscribed.GetState(), context, cb, s), provider.EndUnsubscribe);
            Assert.Equal(InformationModelStatus.InformationModelSubscriptionNotFound, again.GetStatus().StatusData);
        }

        [Fact]
        public void IsModified_IsReadFromTheConfiguration_AndItsSubscriberIsKeptInTheCacheAndGetsItsOwnStateBack()
        {
            var context = DeviceFixture.NewContext();
            // The cache is passed as the provider's last argument, over an empty store.
            var provider = new ValueAttributeProvider2(new PublishHandlerFactory(_device.Stack.Logger), _device.Stack.Logger, new BulkEditCache(new DataSource(), _device.Stack.Logger));
            var node = Parameter("upper_range_value", WorkspaceId.Device, context);
            var client = new Client();

            var read = End((cb, s) => provider.BeginReadAttributes(new InternalReadSpecifier(node, new List<string> { "IsModified" }, context, _device.Device.SystemId, null), cb, s), provider.EndReadAttributes).Single();
            Assert.True(read.Status.IsSuccessful, read.Status.StatusData?.ToString());
            // The device workspace holds no edit of this parameter, so IsModified reads false.
            Assert.Equal(false, read.AttributeValue);

            var subscribed = End((cb, s) => provider.BeginSubscribe(node, new NodeConfiguration(_device.Device.SystemId, "IsModified", 1000, context, client, "client state", _device.Stack.DeviceInformation), cb, s), provider.EndSubscribe);
            Assert.True(subscribed.GetStatus().IsSuccessful, subscribed.GetStatus().StatusData?.ToString());
            var ids = subscribed.GetState().GetResponse().GetSubscriptionIds().ToList();
            Assert.Single(ids);
            // Contains rather than an exact list, so other publishes may also arrive; a publish
            // with the client's state and the issued id is required.
            Assert.Contains(client.Published, p => Equals(p.PublishState, "client state") && p.SubscriptionId == ids[0]);

            var unsubscribed = End((cb, s) => provider.BeginUnsubscribe(node, "IsModified", subscribed.GetState(), context, cb, s), provider.EndUnsubscribe);
            Assert.True(unsubscribed.GetStatus().IsSuccessful, unsubscribed.GetStatus().StatusData?.ToString());
        }

        [Fact]
        public void AModifiedSubscriberMaySubscribeTheSameReferenceWhileItIsNotified()
        {
            var context = DeviceFixture.NewContext();
            var cache = new BulkEditCache(new DataSource(), _device.Stack.Logger);
            // SubscribeModified takes the configuration-reference node itself, so the record node
            // is cast to that interface.
            var node = (Velledex.CCS.InformationModel.Fdi.Interfaces.IConfigurationReferenceNode)Parameter("pressure", WorkspaceId.Device, context);
            var told = new List<object>();
            // Both setups use the same node and system id and differ only in the tag, which each
            // callback gets back as Tag.
            ConfigurationPublishingSetup Setup(string tag) => new ConfigurationPublishingSetup(node, false, new SubscriptionId(_device.Device.SystemId), null, tag, context);

            // Trace of told: the first callback runs once and adds first, then subscribes second
            // from inside the callback. That nested subscribe calls the first callback again,
            // adding first with the count now 2 so it does not subscribe again, and then calls the
            // second, adding second.
            Assert.True(cache.SubscribeModified(Setup("first"), s =>
            {
                told.Add(s.Tag);
                if (told.Count == 1)
                    cache.SubscribeModified(Setup("second"), n => told.Add(n.Tag));
            }));
            Assert.Equal(new object[] { "first", "first", "second" }, told);
        }

        [Fact]
        public void SubscribingTheModifiedVariableList_RegistersTheDeviceInTheCache_AndUnsubscribingUnregistersIt()
        {
            var context = DeviceFixture.NewContext();
            // Typed as ISystemReferenceService so the test can call UnregisterSystem on it
            // afterwards.
            ISystemReferenceService cache = new BulkEditCache(new DataSource(), _device.Stack.Logger);
            // The browse path builder is given an empty list of reference node types.
            var provider = new ModifiedVarListAttributeProvider(new ParameterBrowsePathBuilder(new IReferenceNodeTypes[0], _device.Stack.Logger), new PublishHandlerFactory(_device.Stack.Logger), cache, _device.Stack.Logger);

            // Subscribing the workspace's ModifiedVariableList registers the device's system id in
            // the cache.
            var subscribed = End((cb, s) => provider.BeginSubscribe(_device.Workspace, new NodeConfiguration(_device.Device.SystemId, "ModifiedVariableList", 1000, context, new Client(), null, _device.Stack.DeviceInformation), cb, s), provider.EndSubscribe);
            Assert.True(subscribed.GetStatus().IsSuccessful, subscribed.GetStatus().StatusData?.ToString());
            Assert.Single(subscribed.GetState().GetResponse().GetSubscriptionIds());

            // Unsubscribing with the state the subscribe returned unregisters the device again.
            var unsubscribed = End((cb, s) => provider.BeginUnsubscribe(_device.Workspace, "ModifiedVariableList", subscribed.GetState(), context, cb, s), provider.EndUnsubscribe);
            Assert.True(unsubscribed.GetStatus().IsSuccessful, unsubscribed.GetStatus().StatusData?.ToString());
            // UnregisterSystem returns false for a system that is not registered, so false here
            // shows the unsubscribe already removed the registration.
            Assert.False(cache.UnregisterSystem(_device.Device.SystemId));
        }

        [Fact]
        public void AModifiedVariableListSubscriber_IsToldOfAnEditOnItsDevice_AfterAnotherDevicesNodeWasSubscribed()
        {
            var owner = DeviceFixture.NewContext();
            var provider = new ModifiedVarListAttributeProvider(new ParameterBrowsePathBuilder(new IReferenceNodeTypes[0], _device.Stack.Logger), new PublishHandlerFactory(_device.Stack.Logger), new BulkEditCache(new DataSource(), _device.Stack.Logger), _device.Stack.Logger);
            // A second configuration for another system id is created in the same stack, so two
            // devices end up registered in one cache.
            var other = _device.Stack.ConfigurationFactory.CreateConfiguration(new Velledex.CCS.Configuration.Interfaces.Specifiers.CreateConfigurationSpecifier(new Velledex.CCS.Common.Data.View.DeviceOnlineView(new SystemId("LT-2140")), owner, _device.Prompts, null));
            Assert.True(other.Status.IsSuccessful, other.Status.ToString());
            // The other device's node, view and non-edit workspace are built by hand around the
            // second configuration manager.
            var otherDevice = new DeviceNode(DeviceFixture.Data("LT-2140", new Dictionary<string, object> { { "SystemId", new SystemId("LT-2140") } }), null, new ReferenceProviderManager(), null, null,
                _device.Stack.Logger, _device.Stack.Notifications, null, new ActivityTrackerProvider(_device.Stack.Logger));
            var otherView = new OnlineViewNode(DeviceFixture.Data("Online", new Dictionary<string, object> { { "ConfigurationManager", other.ConfigurationManager }, { "AccessControlNode", otherDevice } }), null, new ReferenceProviderManager(), null);
            var otherWorkspace = new NonEditWorkspaceNode(DeviceFixture.Data("NonEdit", new Dictionary<string, object>
            {
                { "ViewNodeKey", otherView },
                { "WorkspaceId", other.ConfigurationManager.GetWorkspaceHandle(WorkspaceId.Device) },
                { "ReferenceIdentifierKey", other.ConfigurationManager.Identifier },
            }), null, new ReferenceProviderManager(), null);
            var client = new Client();
            // Each subscriber's client state names its device, so the check below can tell which
            // subscriber was published to.
            End((cb, s) => provider.BeginSubscribe(_device.Workspace, new NodeConfiguration(_device.Device.SystemId, "ModifiedVariableList", 1000, owner, client, "PT-301", _device.Stack.DeviceInformation), cb, s), provider.EndSubscribe);
            // The other device is subscribed after the first. The test requires the first device's
            // subscriber to still be told of its edits afterwards.
            End((cb, s) => provider.BeginSubscribe(otherWorkspace, new NodeConfiguration(otherDevice.SystemId, "ModifiedVariableList", 1000, owner, new Client(), "LT-2140", _device.Stack.DeviceInformation), cb, s), provider.EndSubscribe);
            // A read of the first workspace's list must still succeed after both subscriptions.
            Assert.True(End((cb, s) => provider.BeginReadAttributes(new InternalReadSpecifier(_device.Workspace, new List<string> { "ModifiedVariableList" }, owner, _device.Device.SystemId, null), cb, s), provider.EndReadAttributes).Single().Status.IsSuccessful);

            Assert.True(End((cb, s) => _device.Device.BeginLock(owner, cb, s), _device.Device.EndLock).IsSuccessful);
            try
            {
                Assert.True(End((cb, s) => _device.Device.BeginEnterEditMode(owner, cb, s), _device.Device.EndEnterEditMode).IsSuccessful);
                // The edit to upper_range_value in the first device's edit workspace is what its
                // list subscriber must be told of.
                var written = End((cb, s) => new ValueAttributeProvider3(null, _device.Stack.Logger).BeginWriteAttribute(new NodeRequest(Parameter("upper_range_value", WorkspaceId.Edit, owner), "Value", 300.0f, owner), cb, s), new ValueAttributeProvider3(null, _device.Stack.Logger).EndWriteAttribute);
                Assert.True(written.Status.IsSuccessful, written.Status.StatusData?.ToString());

                // The publish arrives asynchronously, so the test polls for up to ten seconds for
                // one carrying the first device's state.
                Assert.True(SpinWait.SpinUntil(() => client.Published.Any(p => Equals(p.PublishState, "PT-301")), TimeSpan.FromSeconds(10)), "the PT-301 subscriber was not told of the edit");
            }
            finally
            {
                // Abort drops the edit, and unlock releases the shared device even when an
                // assertion above failed.
                End((cb, s) => _device.Device.BeginAbortEditMode(owner, cb, s), _device.Device.EndAbortEditMode);
                End((cb, s) => _device.Device.BeginUnlock(owner, cb, s), _device.Device.EndUnlock);
                (other.ConfigurationManager as IDisposable)?.Dispose();
            }
        }

        [Fact]
        public void TheDevicesRegisteredNode_IsToldWhenItsMarksAreDropped_UntilReplacedOrUnregistered()
        {
            var context = DeviceFixture.NewContext();
            ISystemReferenceService tracker = new BulkEditCache(new DataSource(), _device.Stack.Logger);
            var systemId = _device.Device.SystemId;
            var told = new List<string>();
            var first = new SubscriptionSpecifier(_device.Workspace, new SubscriptionId(systemId), null, "first", context);
            // Both specifiers name the same workspace and system id and differ only in payload, so
            // the second registration replaces the first.
            var second = new SubscriptionSpecifier(_device.Workspace, new SubscriptionId(systemId), null, "second", context);

            // RegisterNode returns true for the first registration of this system.
            Assert.True(tracker.RegisterNode(first, node => told.Add((string)node.Payload)));
            tracker.NotifySubscribersForSystem(systemId);
            // After one registration and one notify, the callback has run twice with the first
            // payload.
            Assert.Equal(new[] { "first", "first" }, told);

            told.Clear();
            // Registering again for the same system replaces the callback: after a notify only the
            // second one runs, again twice, and first is no longer added.
            tracker.RegisterNode(second, node => told.Add((string)node.Payload));
            tracker.NotifySubscribersForSystem(systemId);
            Assert.Equal(new[] { "second", "second" }, told);

            told.Clear();
            // The first unregister succeeds; after it a notify reaches no callback, and a second
            // unregister returns false.
            Assert.True(tracker.UnregisterSystem(systemId));
            tracker.NotifySubscribersForSystem(systemId);
            Assert.Empty(told);
            Assert.False(tracker.UnregisterSystem(systemId));
        }
    }
}

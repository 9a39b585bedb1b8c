/*
 * Covers subscriptions through ActivityManager and the registry beneath them. ValueSource counts
 * node subscribes and keeps the configuration's NodeConfiguration and an updater built by
 * PublishHandlerFactory. Its Change method publishes through that configuration as the
 * configuration would. Client queues whatever it is published, and BlockingQueue lets the test
 * wait for an item up to Wait.Timeout. The registry tests call SubscriptionRegistry directly to
 * pin down key equality, take-once reads and removal.
 */
extern alias Implementation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;
using ConfigurationPublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;

namespace InformationModelActivities.Tests
{
    // 051's subscriber registry (ISubscriptionManager2), not 050's reference store of the same name.
    using SubscriptionRegistry = Implementation::SubscriptionRegistry;

    /// <summary>
    /// Subscriptions: client subscriptions on one node attribute share one subscription of the node; a change the
    /// configuration publishes is read again and reaches every subscriber; the subscription registry's rules.
    /// </summary>
    public class SubscriptionTests
    {
        /// <summary>
        /// One shared context, locale "en", for every specifier here.
        /// </summary>
        private static readonly CallContext English = new CallContext(new TestUser(), "en", 0, "operator");

        /// <summary>
        /// The node's value attribute as a device parameter serves it: read from its current value; subscribed with
        /// the configuration's publish callback, which the test calls as the configuration does on a change.
        /// </summary>
        private class ValueSource : IAttributeProvider, ISubscriptionProvider
        {
            /// <summary>
            /// Called on each subscribe to build the updater, which the unsubscribe request is
            /// later expected to carry back.
            /// </summary>
            private readonly Func<IAttributeUpdater> createUpdater;
            public object Value;
            /// <summary>
            /// Node subscribes, incremented atomically; the test expects 1 for two clients.
            /// </summary>
            public int Subscribes;
            /// <summary>
            /// Every OperationState passed to BeginUnsubscribe, in arrival order; adds are locked
            /// on the list.
            /// </summary>
            public readonly List<OperationState> Unsubscribed = new List<OperationState>();
            /// <summary>
            /// The last subscribe specifier. Change depends on it, so calling Change before any
            /// subscribe throws NullReferenceException.
            /// </summary>
            public NodeConfiguration Subscription;
            public IAttributeUpdater Updater;

            public ValueSource(Func<IAttributeUpdater> createUpdater) { this.createUpdater = createUpdater; }

            public IEnumerable<string> GetReadableAttributes() => new[] { "Value" };

            public IAsyncResult BeginReadAttributes(InternalReadSpecifier specifier, AsyncCallback callback, object state)
            {
                var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
                asyncResult.SetAsCompleted(new[] { new AttributeReadResult { AttributeName = "Value", AttributeValue = Value, Status = new Status(null, StatusType.Good, true) } }, null, false);
                return asyncResult;
            }

            public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) => ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();

            public IEnumerable<string> GetSubscribableAttributes() => new[] { "Value" };

            /// <summary>
            /// Answers Good with an OperationState whose request is the new updater and whose
            /// response is an empty SubscriptionSet.
            /// </summary>
            public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeSpecifier, AsyncCallback callback, object state)
            {
                Interlocked.Increment(ref Subscribes);
                Subscription = subscribeSpecifier;
                Updater = createUpdater();
                var operation = new OperationState();
                operation.SetRequest(Updater);
                operation.SetResponse(new SubscriptionSet());
                var entry = new StatusEntry();
                entry.SetStatus(new Status(null, StatusType.Good, true));
                entry.SetState(operation);
                var asyncResult = new AsyncResult<StatusEntry>(callback, state);
                asyncResult.SetAsCompleted(entry, null, false);
                return asyncResult;
            }

            public StatusEntry EndSubscribe(IAsyncResult asyncResult) => ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();

            /// <summary>
            /// Records the specifier and always answers Good.
            /// </summary>
            public IAsyncResult BeginUnsubscribe(INode node, string serviceType, OperationState unsubscribeSpecifier, CallContext callContext, AsyncCallback callback, object state)
            {
                lock (Unsubscribed) Unsubscribed.Add(unsubscribeSpecifier);
                var holder = new StatusHolder();
                holder.SetStatus(new Status(null, StatusType.Good, true));
                var asyncResult = new AsyncResult<StatusHolder>(callback, state);
                asyncResult.SetAsCompleted(holder, null, false);
                return asyncResult;
            }

            public StatusHolder EndUnsubscribe(IAsyncResult asyncResult) => ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();

            /// <summary>What the configuration does when the value changes.</summary>
            public void Change(object value)
            {
                // Value is set before publishing, so a read made in response to the publish sees
                // the new value. The subscription's tag goes back as PublishState.
                Value = value;
                Subscription.GetPublishing().Publish(new ConfigurationPublishResult { Status = new Status(null, StatusType.Good, true), PublishState = Subscription.GetTag() });
            }
        }

        /// <summary>
        /// The test passes each Client as both the publishing target and the publish state;
        /// subscription-gone notices are ignored.
        /// </summary>
        private class Client : IPublishing<PublishResult, SubscriptionGoneResult>
        {
            public readonly BlockingQueue Values = new BlockingQueue();
            public void Publish(PublishResult publishResult) => Values.Add(publishResult);
            public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult) { }
        }

        internal class BlockingQueue
        {
            private readonly Queue<PublishResult> items = new Queue<PublishResult>();
            /// <summary>
            /// Pulses under the lock so a Take waiting on the same monitor wakes up.
            /// </summary>
            public void Add(PublishResult item) { lock (items) { items.Enqueue(item); Monitor.PulseAll(items); } }
            public PublishResult Take()
            {
                lock (items)
                {
                    // The deadline is fixed once, so repeated wake-ups don't extend the total
                    // wait. Remaining time is clamped at zero, which makes Monitor.Wait return
                    // false and fails the assert.
                    var until = DateTime.UtcNow + Wait.Timeout;
                    while (items.Count == 0)
                    {
                        Assert.True(Monitor.Wait(items, until - DateTime.UtcNow > TimeSpan.Zero ? until - DateTime.UtcNow : TimeSpan.Zero), "nothing was published");
                    }
                    return items.Dequeue();
                }
            }
            public int Count { get { lock (items) return items.Count; } }
        }

        [Fact]
        public void Subscribers_ShareOneNodeSubscription_GetEachPublishedChange_AndTheLastOneLeavingUnsubscribesTheNode()
        {
            var logger = new RecordingLogger();
            // The node and the later source registration share this provider manager, so the
            // source added below serves the node.
            var attributes = new AttributeProviderManager(logger, new HartDevices());
            var parameter = new PlainNode("PV", attributes);
            var space = new NodeTable(parameter);
            // The same subscription manager goes to the dispatcher table and, below, to the
            // publish handler factory.
            var subscriptions = new InformationModelSubscriptionManager(new SubscriptionRegistry(), new PublishingListenerFactory(), logger, new HartDevices());
            var table = Activities.Dispatcher(space, logger, subscriptions);
            using (var pool = new Pool(logger))
            {
                var executor = new ActivityExecutor(table, new DeviceActivityStarter(space), pool, logger);
                // Publish handlers run their activities on the same executor, subscription manager
                // and address space that the manager uses.
                var handlers = new PublishHandlerFactory(logger) { Context = executor, SubscriptionManager = subscriptions, AddressSpace = space };
                // Deferred so that each node subscribe builds its own publish handler.
                var source = new ValueSource(() => handlers.CreatePublishHandler(typeof(PublishActivity), English));
                attributes.AddAttributeProviders(new IAttributeProvider[] { source });
                var manager = new ActivityManager(space, executor, logger);
                var device = new SystemId("PT-301");
                var first = new Client();
                var second = new Client();

                SubscribeResult Subscribe(Client client)
                {
                    // The client is passed as both the publishing target and the publish state.
                    var pending = manager.BeginSubscribe(new SubscribeSpecifier(parameter.NodeId, "/", "Value", 1000, English, device, client, client), _ => { }, null);
                    Wait.For(pending);
                    return manager.EndSubscribe(pending);
                }

                UnsubscribeResult Unsubscribe(SubscribeResult subscribed)
                {
                    var pending = manager.BeginUnsubscribe(new UnsubscribeSpecifier(subscribed.SubscriptionId, English, device), _ => { }, null);
                    Wait.For(pending);
                    return manager.EndUnsubscribe(pending);
                }

                var a = Subscribe(first);
                var b = Subscribe(second);

                Assert.True(a.Status.IsSuccessful && b.Status.IsSuccessful);
                Assert.NotEqual(a.SubscriptionId, b.SubscriptionId);
                // Each client gets its own subscription id, but the node sees only one subscribe.
                Assert.Equal(1, source.Subscribes);

                // One change is published once. Each client then receives its own PublishResult
                // with its subscription id, the attribute name and value, and its own Client
                // object as PublishState.
                source.Change(12.5f);

                var toFirst = first.Values.Take();
                var toSecond = second.Values.Take();
                Assert.Equal(12.5f, toFirst.AttributeValue);
                Assert.Equal("Value", toFirst.AttributeName);
                Assert.Equal(a.SubscriptionId, toFirst.SubscriptionId);
                Assert.Same(first, toFirst.PublishState);
                Assert.Equal(b.SubscriptionId, toSecond.SubscriptionId);

                // Removing the first client must not unsubscribe the node while the second
                // remains. The next change reaches only the second, and the first's queue stays
                // empty.
                Assert.True(Unsubscribe(a).Status.IsSuccessful);
                Assert.Empty(source.Unsubscribed);
                source.Change(13f);
                Assert.Equal(13f, second.Values.Take().AttributeValue);
                Assert.Equal(0, first.Values.Count);

                // Removing the last client unsubscribes the node exactly once, carrying the
                // updater made at subscribe time. Unsubscribing the same id again fails.
                Assert.True(Unsubscribe(b).Status.IsSuccessful);
                var unsubscribed = Assert.Single(source.Unsubscribed);
                Assert.Same(source.Updater, unsubscribed.GetRequest());
                Assert.False(Unsubscribe(b).Status.IsSuccessful);
            }
        }

        /// <summary>
        /// Builds a PublishingListener for the key's node, attribute and system id, so the registry
        /// tests can add listeners without going through ActivityManager.
        /// </summary>
        private static ISubscriptionListener Listener(NodeKey key)
        {
            var specifier = new Velledex.CCS.InformationModel.Framework.Core.Subscription.InternalSubscribeSpecifier(
                new SubscribeSpecifier(key.GetNode().NodeId, "/", key.GetKey(), 0, English, key.GetSystemId(), new Client(), null));
            return new PublishingListener(new SubscriptionInfo(new SubscriptionId(key.GetSystemId()), key, specifier));
        }

        [Fact]
        public void Registry_FindsATargetByAnEqualKey_AndHandsItsItemsOutOnce()
        {
            var registry = new SubscriptionRegistry();
            var node = new PlainNode("PV");
            var item = new EventItem(new SubscriptionId(new SystemId("PT-301")), null);

            // Each lookup key is a new instance, so the registry must match keys by system id,
            // node and attribute rather than by reference.
            registry.AddItem(new NodeKey(new SystemId("PT-301"), node, "Value"), item);

            Assert.True(registry.HasItems(new NodeKey(new SystemId("PT-301"), node, "Value")));
            // Same node with a different attribute has no items.
            Assert.False(registry.HasItems(new NodeKey(new SystemId("PT-301"), node, "Unit")));
            Assert.Same(item, Assert.Single(registry.GetItems(new NodeKey(new SystemId("PT-301"), node, "Value"))));
            // GetItems hands items out and removes them, so a second call on the same key is
            // empty.
            Assert.Empty(registry.GetItems(new NodeKey(new SystemId("PT-301"), node, "Value")));
        }

        [Fact]
        public void Registry_GetStateTakesTheOutboundStateAway_WhileGetSubscriptionStateKeepsItOrReportsItMissing()
        {
            var registry = new SubscriptionRegistry();
            var key = new NodeKey(new SystemId("PT-301"), new PlainNode("PV"), "Value");
            var state = new SubscriptionSet();

            // SetState alone makes the key count as having listeners.
            registry.SetState(key, state);

            Assert.True(registry.HasListeners(key));
            // GetSubscriptionState reads without removing, and GetState returns and removes.
            // Afterwards HasListeners is false, GetState throws KeyNotFoundException, and
            // GetSubscriptionState throws StatusException with OutboundSubscriptionNotFound.
            Assert.Same(state, registry.GetSubscriptionState(key));
            Assert.Same(state, registry.GetState(key));
            Assert.False(registry.HasListeners(key));
            Assert.Throws<KeyNotFoundException>(() => registry.GetState(key));
            var missing = Assert.Throws<StatusException>(() => registry.GetSubscriptionState(key));
            Assert.Equal(StatusCodes.InformationModelStatus.OutboundSubscriptionNotFound, missing.Status.StatusData);
        }

        [Fact]
        public void Registry_RemovingTheLastListenerOfATargetForgetsTheTarget()
        {
            var registry = new SubscriptionRegistry();
            var node = new PlainNode("PV");
            var value = new NodeKey(new SystemId("PT-301"), node, "Value");
            var unit = new NodeKey(new SystemId("PT-301"), node, "Unit");
            // Two listeners on Value and one on Unit, all on the same node.
            var first = Listener(value);
            var second = Listener(value);
            var third = Listener(unit);
            registry.AddListener(value, first);
            registry.AddListener(value, second);
            registry.AddListener(unit, third);

            // Removing one of two Value listeners keeps the target. GetListenersForNode then lists
            // the remaining listeners across both attributes in the order they were added.
            registry.RemoveSubscription(first.Subscription.Id);

            Assert.Equal(new[] { second, third }, registry.GetListenersForNode(node.NodeId));
            Assert.False(registry.TryGetSubscription(first.Subscription.Id, out _));
            // Removing the last Value listener forgets the key entirely, so GetListeners throws
            // rather than returning empty.
            registry.RemoveSubscription(second.Subscription.Id);
            Assert.Throws<KeyNotFoundException>(() => registry.GetListeners(value));
            // GetSubscription returns the key of a live subscription and null for a removed one.
            // RemoveSubscription of a removed id throws KeyNotFoundException.
            Assert.Same(unit, registry.GetSubscription(third.Subscription.Id));
            Assert.Null(registry.GetSubscription(second.Subscription.Id));
            Assert.Throws<KeyNotFoundException>(() => registry.RemoveSubscription(second.Subscription.Id));
        }
    }
}

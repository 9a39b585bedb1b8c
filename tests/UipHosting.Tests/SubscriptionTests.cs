extern alias Implementation;
using System;
using System.Collections.Generic;
using System.Threading;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using InformationModelActivities.Tests;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.CCS.UipHosting.Interfaces;
using Xunit;
using ConfigurationPublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;
using DeviceAccessUip = Velledex.UIPHosting.DeviceAccessUip;
using SubscribeChildrenHandlerLocator = Velledex.UIPHosting.SubscribeChildrenHandlerLocator;
using SubscriptionManagerUip = Velledex.UIPHosting.SubscriptionManagerUip;

namespace UipHosting.Tests
{
    using SubscriptionRegistry = Implementation::SubscriptionRegistry;

    /// <summary>
    /// 139's subscriptions over the information model: a UIP creates a subscription, subscribes the PV, and a
    /// change of the device's value reaches the UIP's DataChangeCallback as an FDI value.
    /// </summary>
    public class SubscriptionTests
    {
        private static readonly CallContext Operator = new CallContext(new TestUser(), "en", 0, "operator");

        /// <summary>
        /// The PV's value as the configuration serves it (the data with its quality): read from its current value;
        /// on a change it publishes.
        /// </summary>
        private class ValueSource : IAttributeProvider, ISubscriptionProvider
        {
            private readonly Func<IAttributeUpdater> createUpdater;
            public object Value;
            public NodeConfiguration Subscription;

            public ValueSource(Func<IAttributeUpdater> createUpdater, object value) { this.createUpdater = createUpdater; Value = Quality(value); }

            private static Value Quality(object data) => new Value { Data = data, Quality = new DataQuality(QualityEnum.Good) };

            public IEnumerable<string> GetReadableAttributes() => new[] { "Value" };

            public IAsyncResult BeginReadAttributes(InternalReadSpecifier specifier, AsyncCallback callback, object state)
            {
                var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
                asyncResult.SetAsCompleted(new[] { new AttributeReadResult { AttributeName = "Value", AttributeValue = Value, Status = new Status(null, StatusType.Good, true) } }, null, false);
                return asyncResult;
            }

            public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) => ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();

            public IEnumerable<string> GetSubscribableAttributes() => new[] { "Value" };

            public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeSpecifier, AsyncCallback callback, object state)
            {
                Subscription = subscribeSpecifier;
                var operation = new OperationState();
                operation.SetRequest(createUpdater());
                operation.SetResponse(new SubscriptionSet());
                var entry = new StatusEntry();
                entry.SetStatus(new Status(null, StatusType.Good, true));
                entry.SetState(operation);
                var asyncResult = new AsyncResult<StatusEntry>(callback, state);
                asyncResult.SetAsCompleted(entry, null, false);
                return asyncResult;
            }

            public StatusEntry EndSubscribe(IAsyncResult asyncResult) => ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();

            public IAsyncResult BeginUnsubscribe(INode node, string serviceType, OperationState unsubscribeSpecifier, CallContext callContext, AsyncCallback callback, object state)
            {
                var holder = new StatusHolder();
                holder.SetStatus(new Status(null, StatusType.Good, true));
                var asyncResult = new AsyncResult<StatusHolder>(callback, state);
                asyncResult.SetAsCompleted(holder, null, false);
                return asyncResult;
            }

            public StatusHolder EndUnsubscribe(IAsyncResult asyncResult) => ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();

            public void Change(object value)
            {
                Value = Quality(value);
                Subscription.GetPublishing().Publish(new ConfigurationPublishResult { Status = new Status(null, StatusType.Good, true), PublishState = Subscription.GetTag() });
            }
        }

        [Fact]
        public void AChangeOfThePv_ReachesTheUipsDataChangeCallback()
        {
            var logger = new RecordingLogger();
            var attributes = new AttributeProviderManager(logger, new HartDevices());
            var pv = new PlainNode("PV", attributes);
            var space = new PathSpace(new PlainNode("Root"));
            space.Add("/Objects/DeviceSet/PT-301/Online/Edit/ParameterSet/PV", pv);
            var subscriptions = new InformationModelSubscriptionManager(new SubscriptionRegistry(), new PublishingListenerFactory(), logger, new HartDevices());
            var table = Activities.Dispatcher(space, logger, subscriptions);
            var trace = new ListTrace();
            var changes = new List<ChangeNotificationData>();
            using (var pool = new Pool(logger))
            {
                var executor = new ActivityExecutor(table, new DeviceActivityStarter(space), pool, logger);
                var handlers = new PublishHandlerFactory(logger) { Context = executor, SubscriptionManager = subscriptions, AddressSpace = space };
                var source = new ValueSource(() => handlers.CreatePublishHandler(typeof(PublishActivity), Operator), 1.5f);
                attributes.AddAttributeProviders(new IAttributeProvider[] { source });
                var manager = new ActivityManager(space, executor, logger);
                var device = new SystemId("PT-301");
                var uipSubscriptions = new SubscriptionManagerUip(device, Context.Online, trace, manager, manager, Operator, new SubscribeChildrenHandlerLocator(trace));
                IDeviceModel model = ((IDeviceAccess)new DeviceAccessUip(device, Context.Online, trace, manager, uipSubscriptions, Operator, logger, null, LaunchSource.External)).DeviceModel;

                var creating = model.BeginCreateSubscription(1000, (id, values) => { lock (changes) { changes.AddRange(values); Monitor.PulseAll(changes); } }, null, null);
                Done.Wait(creating);
                var subscriptionId = model.EndCreateSubscription(creating);
                var subscribing = model.BeginSubscribe(subscriptionId, new FdiList<MonitoredItemSpecifier> { new MonitoredItemSpecifier(new NodeSpecifier("/ParameterSet/PV", true), AttributeType.Value, 7, 0) }, false, null, null);
                Done.Wait(subscribing);
                Assert.Equal(StatusCode.Good, Assert.Single(model.EndSubscribe(subscribing)).ResultCode);

                source.Change(12.5f);

                lock (changes)
                {
                    var until = DateTime.UtcNow.AddSeconds(60);
                    while (!changes.Exists(c => c.Value is FloatValue f && f.Value == 12.5f) && DateTime.UtcNow < until)
                    {
                        Monitor.Wait(changes, TimeSpan.FromSeconds(1));
                    }
                    var change = changes.Find(c => c.Value is FloatValue f && f.Value == 12.5f);
                    Assert.True(change != null, change == null ? "no change reached the UIP: " + string.Join(Environment.NewLine, trace.Lines.ToArray()) : null);
                    Assert.Equal(StatusCode.Good, change.StatusCode);
                    Assert.Equal(7u, change.ClientHandle);
                }
            }
        }
    }
}

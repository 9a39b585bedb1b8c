/*
 * Runs two long-lived jobs on the simulated device PT-301 through the shared started stack: a
 * subscription to its pressure PV, and a device scan whose progress is both published and read
 * back. Both tests subscribe through the subscription manager with a Publications sink, which
 * queues every published result so the test thread can wait on it with a deadline. Every Begin/End
 * pair goes through Call, which waits on the async handle for up to Timeout before calling End.
 * Each test removes its subscription in a finally block, so no subscription outlives its test on
 * the shared stack.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>The one DeviceHost stack the information-model test classes share.</summary>
    [CollectionDefinition(Name)]
    public class InformationModelStackCollection : ICollectionFixture<InformationModelStack>
    {
        /// <summary>
        /// Test classes marked with this collection name share one InformationModelStack instance,
        /// created once for all of them, and xUnit does not run them in parallel with each other.
        /// </summary>
        public const string Name = "InformationModelStack";
    }

    /// <summary>
    /// The jobs on PT-301 that run over time, through the managers the bootstrapper publishes: a subscription to the
    /// PV and a scan of the online view.
    /// </summary>
    [Collection(InformationModelStackCollection.Name)]
    public class InformationModelDeviceJobTests
    {
        private const string Device = "/Objects/DeviceSet/PT-301";
        private const string Online = Device + "/Online/NonEdit";
        /// <summary>
        /// This is the only bound on any wait in the class: every Begin/End call and every take
        /// from a publication queue is limited by it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        private static readonly SystemId Pt301 = new SystemId("PT-301");
        private static readonly CallContext Context = new CallContext(new UserContext("operator"), "en", 0, "operator");

        private readonly InformationModelStack _im;
        private readonly IActivityManager _manager;

        public InformationModelDeviceJobTests(InformationModelStack im)
        {
            _im = im;
            _manager = im.Manager;
        }

        /// <summary>
        /// Publish may be called on the stack's threads, so results go into a BlockingCollection
        /// that the test thread can block on with TryTake. Notices that a subscription has gone are
        /// ignored, because the tests only check what was published.
        /// </summary>
        private sealed class Publications : IPublishing<PublishResult, SubscriptionGoneResult>
        {
            public readonly BlockingCollection<PublishResult> Received = new BlockingCollection<PublishResult>();

            public void Publish(PublishResult publishResult) => Received.Add(publishResult);

            public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
            {
            }
        }

        [Fact]
        public void Subscribe_ThePv_PublishesTheSimulatedDevicesChanges()
        {
            var subscriptions = _im.Stack.InformationModel.SubscriptionActivityManager;
            var publications = new Publications();
            // Subscribes to the Value attribute of the pressure PV under the non-edit online view.
            // The publish state "pv" comes back on every publication and is checked below to tie
            // each result to this subscription.
            SubscribeResult subscribed = Call((cb, s) => subscriptions.BeginSubscribe(
                new SubscribeSpecifier(_manager.RootNodeId, Online + "/process_variables_root_menu/pressure", "Value", 1000, Context, Pt301, publications, "pv"), cb, s), subscriptions.EndSubscribe);
            Assert.True(subscribed.Status.IsSuccessful, subscribed.Status.StatusData + "");
            try
            {
                // the simulated device's PV is a triangle wave: each poll publishes a new value
                var values = new HashSet<double>();
                // The deadline covers the whole loop, not each take: Remaining shrinks every wait,
                // so all the takes together never wait longer than Timeout.
                var until = DateTime.UtcNow + Timeout;
                // The loop ends when two distinct values have been seen or when a take times out;
                // with no time left, TryTake returns false at once.
                while (values.Count < 2 && publications.Received.TryTake(out var published, Remaining(until)))
                {
                    Assert.True(published.Status.IsSuccessful, published.Status.StatusData + "");
                    Assert.Equal("pv", published.PublishState);
                    // A published value may be a Value wrapper or a bare value, so Data is
                    // unwrapped first. The HashSet counts only distinct values, so the same value
                    // published twice does not pass the test.
                    values.Add(Convert.ToDouble(published.AttributeValue is Value value ? value.Data : published.AttributeValue));
                }
                // Reaching this point with fewer than two values means the deadline ran out; the
                // message reports how many values arrived.
                Assert.True(values.Count >= 2, "the subscription published " + values.Count + " value(s) of the PV");
            }
            finally
            {
                // Runs even when an assertion above fails. The unsubscribe result is not checked.
                Call((cb, s) => subscriptions.BeginUnsubscribe(new UnsubscribeSpecifier(subscribed.SubscriptionId, Context, Pt301), cb, s), subscriptions.EndUnsubscribe);
            }
        }

        /// <summary>A scan of the device's online view answers for the device; its ScanDeviceProgress is published and read.</summary>
        [Fact]
        public void ScanDevice_TheOnlineView_PublishesAndReadsItsProgress()
        {
            var subscriptions = _im.Stack.InformationModel.SubscriptionActivityManager;
            var publications = new Publications();
            SubscribeResult subscribed = Call((cb, s) => subscriptions.BeginSubscribe(
                new SubscribeSpecifier(_manager.RootNodeId, Device + "/Online", nameof(ScanDeviceProgress), 0, Context, Pt301, publications, "scan"), cb, s), subscriptions.EndSubscribe);
            Assert.True(subscribed.Status.IsSuccessful, subscribed.Status.StatusData + "");
            try
            {
                // Call waits for the scan to finish. The result must be successful and must name
                // PT-301 as its Id.
                ScanDeviceResult scanned = Call((cb, s) => _manager.BeginScanDevice(new ScanDeviceSpecifier(_manager.RootNodeId, Device + "/Online", Context, Pt301), cb, s), _manager.EndScanDevice);
                Assert.True(scanned.Status.IsSuccessful, scanned.Status.StatusData + "");
                Assert.Equal(Pt301, scanned.Id);

                // Only the first publication is taken, and it is checked only for its status, its
                // publish state and its type; the finished state is checked through the read
                // below.
                Assert.True(publications.Received.TryTake(out var published, Timeout), "no scan progress was published");
                Assert.True(published.Status.IsSuccessful, published.Status.StatusData + "");
                Assert.Equal("scan", published.PublishState);
                Assert.IsType<ScanDeviceProgress>(published.AttributeValue);

                // This read comes after the scan has ended. It must report the scan as no longer
                // in progress, with at least one scannable parameter, and with every scannable
                // parameter scanned.
                ReadResult read = Call((cb, s) => _manager.BeginRead(new ReadSpecifier(_manager.RootNodeId, Device + "/Online", new List<string> { nameof(ScanDeviceProgress) }, Context, Pt301), cb, s), _manager.EndRead);
                Assert.True(read.Status.IsSuccessful, read.Status.StatusData + "");
                var attribute = read.AttributeReadResults.Single();
                Assert.True(attribute.Status.IsSuccessful, attribute.Status.StatusData + "");
                var progress = Assert.IsType<ScanDeviceProgress>(attribute.AttributeValue);
                Assert.False(progress.IsInProgress);
                Assert.True(progress.ScannableParametersCount > 0);
                Assert.Equal(progress.ScannableParametersCount, progress.ScannedParametersCount);
            }
            finally
            {
                Call((cb, s) => subscriptions.BeginUnsubscribe(new UnsubscribeSpecifier(subscribed.SubscriptionId, Context, Pt301), cb, s), subscriptions.EndUnsubscribe);
            }
        }

        /// <summary>
        /// Returns the time left until the deadline, clamped at zero. For example, if the deadline
        /// passed 5 s ago, it returns zero and TryTake returns at once; BlockingCollection.TryTake
        /// would throw on a negative timeout.
        /// </summary>
        private static TimeSpan Remaining(DateTime until) => until - DateTime.UtcNow < TimeSpan.Zero ? TimeSpan.Zero : until - DateTime.UtcNow;

        /// <summary>
        /// Runs an APM Begin/End pair synchronously. It calls Begin with a no-op callback and null
        /// state, waits on AsyncWaitHandle for up to Timeout, fails the test if the call has not
        /// completed, and only then calls End to get the typed result.
        /// </summary>
        private static T Call<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            IAsyncResult pending = begin(_ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the call did not complete");
            return end(pending);
        }
    }
}

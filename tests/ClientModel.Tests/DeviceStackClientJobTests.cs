/*
 * Runs the client's subscription and a HART command request against the simulated device of the
 * shared DeviceStackFixture. OnlineView opens a fresh online view of the fixture's HART device on
 * each call. Publishing collects every published result in a blocking queue, so the test thread
 * can wait for publishes made on the client's own threads. Tests in the "Device stack" collection
 * run one after another, so they never compete for the device.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Subscription.Interfaces;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>The client's subscription and command jobs on the HART device PT-301 of DeviceHost's stack.</summary>
    [Collection("Device stack")]
    public class DeviceStackClientJobTests : IClassFixture<DeviceStackFixture>
    {
        /// <summary>
        /// Upper bound on the whole wait for publishes, not on each publish.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);
        private readonly DeviceStackFixture _stack;

        public DeviceStackClientJobTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        private IOnlineDeviceView OnlineView() => _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());

        private sealed class Publishing<TPublish, TGone> : IPublishing<TPublish, TGone>
        {
            /// <summary>
            /// Publish may be called from any thread; TryTake on this collection lets the test
            /// block with a timeout until a result arrives.
            /// </summary>
            public readonly BlockingCollection<TPublish> Published = new BlockingCollection<TPublish>();

            public void Publish(TPublish publishResult) => Published.Add(publishResult);

            /// <summary>
            /// A lost subscription is not recorded; it shows up as the wait timing out.
            /// </summary>
            public void NotifySubscriptionGone(TGone subGoneResult)
            {
            }
        }

        [Fact]
        public void Parameter_Subscribe_PublishesTheDevicesChangingPressure()
        {
            var pressure = OnlineView().GetParameter("pressure");
            Assert.True(pressure.Status.IsSuccessful, pressure.Status.Describe());
            var callback = new Publishing<PublishResult, SubscriptionGoneResult>();

            // "state" is handed back in every publish, and the loop checks that it is.
            var subscription = pressure.Data.Subscribe("Value", callback, "state");

            Assert.True(subscription.Status.IsSuccessful, subscription.Status.Describe());
            try
            {
                // the simulated device's pressure moves all the time, so the polled value is published again with another value
                var values = new System.Collections.Generic.List<double>();
                var deadline = DateTime.UtcNow + Wait;
                // Each wait gets only the time left before the deadline, clamped at zero. For
                // example, 50 s in, a wait lasts at most 10 s; once past the deadline, TryTake
                // returns at once and the loop ends.
                while (values.Distinct().Count() < 2 && callback.Published.TryTake(out var published, TimeSpan.FromTicks(Math.Max(0, (deadline - DateTime.UtcNow).Ticks))))
                {
                    Assert.True(published.Status.IsSuccessful, published.Status.Describe());
                    Assert.Equal("state", published.PublishState);
                    Assert.Equal(subscription.Data, published.SubscriptionId);
                    values.Add(Assert.IsType<double>(Assert.IsType<Value>(published.AttributeValue).Data));
                }
                // On failure the message lists every value seen, showing whether publishes stopped
                // or kept repeating one value.
                Assert.True(values.Distinct().Count() >= 2, "published: " + string.Join(", ", values));
            }
            finally
            {
                // Unsubscribing in finally stops publishing to this callback even when an
                // assertion fails.
                pressure.Data.Unsubscribe(subscription.Data);
            }
        }

        [Fact]
        public void ControllerNode_SendRequestOfHartCommand1_ReturnsThePrimaryVariable()
        {
            // The view the factory returns is a ControllerNode, which carries SendRequest.
            var view = (ControllerNode)OnlineView();

            var answer = view.SendRequest(new HartSendRequestPayload(1, 0));

            Assert.True(answer.Status.IsSuccessful, answer.Status.Describe());
            // Single also asserts that the response carries exactly one parameter named pressure.
            var pressure = answer.ItemsList.Select(p => p.Data).Single(p => p.GetParameter().Data.BrowseName == "pressure");
            var pv = Assert.IsType<double>(pressure.Value.Data);
            Assert.InRange(pv, 45.0, 55.0);
        }
    }
}

/*
 * Tests ScanDeviceProgressTracker against a ScanningDevice double. Track on an online node
 * subscribes to the device's scan progress and publishes a SubscribeEvent, and the view model
 * follows each pushed step. The scan's end, or a lost subscription, publishes
 * ScanDeviceCompletedEvent, and Dispose or a second Track ends the subscription with an
 * UnsubscribeEvent. The tracker's view model appears asynchronously, so tests wait for it; events
 * are observed on the publisher's thread and recorded in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.ScanDevice;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Events;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class ScanDeviceProgressTrackerTests
    {
        /// <summary>
        /// Ten scannable parameters: Step(3) then Step(4) leaves 7 scanned, and a further Step(3)
        /// reaches 10 and ends the scan.
        /// </summary>
        private readonly ScanningDevice device = new ScanningDevice("PT-301", 10);
        private readonly EventAggregator events = new EventAggregator();
        private readonly ListLogger logger = new ListLogger();
        private readonly List<string> seen = new List<string>();
        private readonly ScanDeviceProgressTracker tracker;

        public ScanDeviceProgressTrackerTests()
        {
            // Subscribed on the publisher's thread with the reference kept alive, so each event is
            // recorded as text in the order it was published.
            events.GetEvent<ScanDeviceCompletedEvent>().Subscribe(_ => Seen("completed"), ThreadOption.PublisherThread, true, null);
            events.GetEvent<SubscribeEvent>().Subscribe(item => Seen("subscribed " + item.Id.SubId), ThreadOption.PublisherThread, true, null);
            events.GetEvent<UnsubscribeEvent>().Subscribe(id => Seen("unsubscribed " + id.SubId), ThreadOption.PublisherThread, true, null);
            tracker = new ScanDeviceProgressTracker(new ModelFactory(device), new Mock<IModelContext>().Object, logger, events);
        }

        [Fact]
        public void Track_FollowsTheScanOfTheOnlineDeviceToItsEnd()
        {
            // Start and Step push to no one yet, but the tracker's first view model is expected to
            // show 3 of 10.
            device.Start();
            device.Step(3);

            tracker.Track(new Node("PT-301", ViewDataSource.Online));
            var progress = WaitForViewModel();

            Assert.True(tracker.IsInProgress());
            Assert.Equal(10, progress.ScannableParametersCount);
            Assert.Equal(3, progress.ScannedParametersCount);
            // Steps after tracking reach the view model through the subscriber, and the assertion
            // right after expects the update at once.
            device.Step(4);
            Assert.Equal(7, progress.ScannedParametersCount);
            Assert.Equal(new[] { "subscribed scan-1" }, Seen());
            device.Step(3);
            Assert.Equal(10, progress.ScannedParametersCount);
            // Reaching 10 of 10 clears InProgress, which ends tracking and records completion
            // once.
            Assert.False(tracker.IsInProgress());
            Assert.Equal(new[] { "subscribed scan-1", "completed" }, Seen());

            tracker.Dispose();
            // The unsubscribe after Dispose is waited for, because it is not expected to have
            // happened when Dispose returns.
            Assert.True(SpinWait.SpinUntil(() => Seen().Length == 3, TimeSpan.FromSeconds(30)));
            Assert.Equal("unsubscribed scan-1", Seen()[2]);
            Assert.Equal(new[] { device.SubscriptionId }, device.Unsubscribed);
        }

        [Fact]
        public void OnlyARunningScanThatEndsOrLosesItsSubscriptionCompletes()
        {
            tracker.Track(new Node("PT-301", ViewDataSource.Offline));
            // An offline node is not tracked; the short sleep gives any background work time to
            // show a view model if one were made.
            Thread.Sleep(200);
            Assert.Null(tracker.ScanDeviceProgressViewModel);
            Assert.False(tracker.IsInProgress());

            tracker.Track(new Node("PT-301", ViewDataSource.Online));
            var progress = WaitForViewModel();
            // Report pushes the idle state again (0 scanned, not in progress); a scan that isn't
            // running doesn't complete, so nothing new is recorded.
            device.Report();
            Assert.False(progress.IsInProgress);
            Assert.Equal(new[] { "subscribed scan-1" }, Seen());

            device.Start();
            // Losing the subscription while a scan runs records the unsubscribe and then the
            // completion, in that order.
            device.SubscriptionGone();

            Assert.False(tracker.IsInProgress());
            Assert.Equal(new[] { "subscribed scan-1", "unsubscribed scan-1", "completed" }, Seen());
        }

        [Fact]
        public void TrackingAgainEndsTheEarlierProgressSubscription()
        {
            tracker.Track(new Node("PT-301", ViewDataSource.Online));
            var first = WaitForViewModel();

            // The second Track replaces the view model and unsubscribes the first subscription.
            // The double hands out the same id both times, so scan-1 is both the ended and the
            // current subscription.
            tracker.Track(new Node("PT-301", ViewDataSource.Online));

            Assert.True(SpinWait.SpinUntil(() => tracker.ScanDeviceProgressViewModel != first && Seen().Contains("unsubscribed scan-1"), TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { device.SubscriptionId }, device.Unsubscribed);
        }

        private ScanDeviceProgressViewModel WaitForViewModel()
        {
            Assert.True(SpinWait.SpinUntil(() => tracker.ScanDeviceProgressViewModel != null, TimeSpan.FromSeconds(30)), "no progress view model");
            return (ScanDeviceProgressViewModel)tracker.ScanDeviceProgressViewModel;
        }

        /// <summary>
        /// Handlers may run on other threads, so both overloads take the list's lock.
        /// </summary>
        private void Seen(string what)
        {
            lock (seen)
            {
                seen.Add(what);
            }
        }

        private string[] Seen()
        {
            lock (seen)
            {
                return seen.ToArray();
            }
        }
    }
}

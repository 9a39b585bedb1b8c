/*
 * Scans the fixture's HART device through its online view, cast to IScannable, and checks two ways
 * of seeing progress: a publish to a subscribed callback, and the progress read after the scan.
 * ProgressCallback queues publishes in a blocking collection, so the test thread can wait for one
 * made on a client thread. The subscription is made before the scan so no progress is missed, and
 * it is dropped in finally.
 */
using System;
using System.Collections.Concurrent;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Subscription.Interfaces;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>The client's scan of the HART device PT-301 on DeviceHost's stack, with its progress.</summary>
    [Collection("Device stack")]
    public class DeviceStackScanTests : IClassFixture<DeviceStackFixture>
    {
        /// <summary>
        /// Upper bound on the wait for the first progress publish.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);
        private readonly DeviceStackFixture _stack;

        public DeviceStackScanTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        private sealed class ProgressCallback : IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult>
        {
            public readonly BlockingCollection<PublishScanDeviceProgressResult> Published = new BlockingCollection<PublishScanDeviceProgressResult>();

            public void Publish(PublishScanDeviceProgressResult publishResult) => Published.Add(publishResult);

            /// <summary>
            /// A lost subscription is not recorded; it would show up as the wait timing out.
            /// </summary>
            public void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
            {
            }
        }

        [Fact]
        public void ScanDevice_TheOnlineView_CompletesAndPublishesItsProgress()
        {
            var view = (IScannable)_stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());
            var callback = new ProgressCallback();
            var subscription = view.SubscribeToScanDeviceProgress(callback, "scan");
            Assert.True(subscription.Status.IsSuccessful, subscription.Status.Describe());
            try
            {
                // The checks below expect the scan to be finished when this returns: no longer in
                // progress, with every scannable parameter scanned.
                var scanned = view.ScanDevice();

                Assert.True(scanned.Status.IsSuccessful, scanned.Status.Describe());
                // Only the first publish is checked; any later ones stay in the queue.
                Assert.True(callback.Published.TryTake(out var published, Wait), "no scan progress was published");
                Assert.True(published.Status.IsSuccessful, published.Status.Describe());
                Assert.Equal("scan", published.PublishState);
                Assert.Equal(subscription.Data, published.SubscriptionId);
                Assert.NotNull(published.ScanDeviceProgressResult.Data);
                var read = view.GetScanDeviceProgress();
                Assert.True(read.Status.IsSuccessful, read.Status.Describe());
                ScanDeviceProgress progress = read.Data;
                Assert.False(progress.IsInProgress);
                Assert.True(progress.ScannableParametersCount > 0);
                // A finished scan counts every scannable parameter as scanned, for example 12 of
                // 12.
                Assert.Equal(progress.ScannableParametersCount, progress.ScannedParametersCount);
            }
            finally
            {
                view.UnsubscribeToScanDeviceProgress(subscription.Data);
            }
        }
    }
}

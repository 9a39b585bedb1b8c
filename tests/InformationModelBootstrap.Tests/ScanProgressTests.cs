using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>A scan of PT-301's online view followed through its ScanDeviceProgress attribute.</summary>
    [Collection(InformationModelStackCollection.Name)]
    public class ScanProgressTests
    {
        private const string OnlineView = "/Objects/DeviceSet/PT-301/Online";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        private static readonly SystemId Pt301 = new SystemId("PT-301");
        private static readonly CallContext Context = new CallContext(new UserContext("operator"), "en", 0, "operator");

        private readonly InformationModelStack _im;
        private readonly IActivityManager _manager;

        public ScanProgressTests(InformationModelStack im)
        {
            _im = im;
            _manager = im.Manager;
        }

        private sealed class Publications : IPublishing<PublishResult, SubscriptionGoneResult>
        {
            public readonly BlockingCollection<PublishResult> Received = new BlockingCollection<PublishResult>();

            public void Publish(PublishResult publishResult) => Received.Add(publishResult);

            public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
            {
            }
        }

        [Fact]
        public void ScanDevice_TheOnlineView_PublishesAndReadsItsProgress()
        {
            var subscriptions = _im.Stack.InformationModel.SubscriptionActivityManager;
            var publications = new Publications();
            SubscribeResult subscribed = Call((cb, s) => subscriptions.BeginSubscribe(
                new SubscribeSpecifier(_manager.RootNodeId, OnlineView, nameof(ScanDeviceProgress), 0, Context, Pt301, publications, "scan"), cb, s), subscriptions.EndSubscribe);
            Assert.True(subscribed.Status.IsSuccessful, subscribed.Status.StatusData + "");
            try
            {
                ScanDeviceResult scanned = Call((cb, s) => _manager.BeginScanDevice(new ScanDeviceSpecifier(_manager.RootNodeId, OnlineView, Context, Pt301), cb, s), _manager.EndScanDevice);
                Assert.True(scanned.Status.IsSuccessful, scanned.Status.StatusData + "");

                Assert.True(publications.Received.TryTake(out var published, Timeout), "no scan progress was published");
                Assert.True(published.Status.IsSuccessful, published.Status.StatusData + "");
                Assert.Equal("scan", published.PublishState);
                Assert.IsType<ScanDeviceProgress>(published.AttributeValue);

                ReadResult read = Call((cb, s) => _manager.BeginRead(new ReadSpecifier(_manager.RootNodeId, OnlineView, new List<string> { nameof(ScanDeviceProgress) }, Context, Pt301), cb, s), _manager.EndRead);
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

        private static T Call<T>(Func<AsyncCallback, object, IAsyncResult> begin, Func<IAsyncResult, T> end)
        {
            IAsyncResult pending = begin(_ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the call did not complete");
            return end(pending);
        }
    }
}

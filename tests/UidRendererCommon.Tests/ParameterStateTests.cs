/*
 * Tests work out a parameter's display state from its value's quality and its subscription, and
 * check the order in which states replace each other. ValueWith builds a value attribute view
 * model over a fake node, publishes 12.5 with a chosen quality and sets its subscription state; a
 * fresh ParameterState then takes it through RefreshState. Other tests call SetState and
 * RevertState directly to show that a lower quality state cannot displace a higher one, that write
 * states always show, and that a revert steps back one state. One test checks that a failed
 * attribute read does not stick.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Xunit;

namespace UidRendererCommon.Tests
{
    /// <summary>
    /// The display state of a parameter worked out from its value's subscription and quality,
    /// and the order in which states replace each other.
    /// </summary>
    public class ParameterStateTests
    {
        /// <summary>
        /// Every value carries 12.5 with a success status and equal timestamps; only the quality
        /// and whether the subscription is active vary.
        /// </summary>
        private static ValueAttributeViewModel ValueWith(QualityEnum quality, bool subscriptionActive)
        {
            var node = new FakeParameterNode("PV", "Primary value");
            var aggregate = new AggregateAttributeViewModel(node, new List<string> { "Value" });
            var value = new ValueAttributeViewModel(aggregate, new ParameterValueModificationFromUiFlagService(), new ListLogger(), new TestEventAggregator());
            var now = DateTime.UtcNow;
            // Publishes under the attribute name "Value", the one name the aggregate was built
            // with.
            value.Publish(new PublishResult(new SystemId("PV"), new Status(null, StatusType.Success, true), "Value",
                new Value(12.5, new Timestamp(now, now), new DataQuality(quality)), null, null));
            value.SetSubscriptionState(subscriptionActive, true);
            return value;
        }

        [Fact]
        public async System.Threading.Tasks.Task FailedAttributeReadEndsAndTheNextReadTriesAgain()
        {
            // The node's first read throws a timeout.
            var node = new FakeParameterNode("PV", "Primary value") { ReadFailure = new TimeoutException() };
            var aggregate = new AggregateAttributeViewModel(node, new List<string> { "Label" });

            // The failure reaches the caller of GetAllDataAsync.
            await Assert.ThrowsAsync<TimeoutException>(() => aggregate.GetAllDataAsync(true));
            node.ReadFailure = null;
            // With the failure cleared, a fresh read of Label must go back to the node instead of
            // handing out the failed result again.
            var read = aggregate.GetDataAsync("Label", true);

            // The 30-second bound makes a read that never ends fail the test rather than hang it.
            Assert.True(read.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal("Primary value", read.Result.Item2);
        }

        [Fact]
        public void GoodValueOnALiveSubscriptionIsReady()
        {
            var state = new ParameterState();

            // The false flag is the modified-parameter flag that the last tests set to true.
            state.RefreshState(ValueWith(QualityEnum.Good, true), false);

            Assert.Equal(ParameterStateEnum.Ready, state.State);
        }

        /// <summary>
        /// Cases: RefreshPending and DdDefaultValue both count as uncertain, DeviceError counts as
        /// bad, and a good value on an inactive subscription still shows InactiveSubscription.
        /// </summary>
        [Theory]
        [InlineData(QualityEnum.RefreshPending, true, ParameterStateEnum.UncertainValueQuality)]
        [InlineData(QualityEnum.DdDefaultValue, true, ParameterStateEnum.UncertainValueQuality)]
        [InlineData(QualityEnum.DeviceError, true, ParameterStateEnum.BadValueQuality)]
        [InlineData(QualityEnum.Good, false, ParameterStateEnum.InactiveSubscription)]
        public void QualityAndSubscriptionDecideTheState(QualityEnum quality, bool subscriptionActive, ParameterStateEnum expected)
        {
            var state = new ParameterState();

            state.RefreshState(ValueWith(quality, subscriptionActive), false);

            Assert.Equal(expected, state.State);
        }

        [Fact]
        public void EachStateShowsItsMessage()
        {
            var state = new ParameterState();

            state.RefreshState(ValueWith(QualityEnum.DeviceError, true), false);
            Assert.Equal(ErrorMessages.ParameterBadValueQuality, state.StateInformation);

            // A second RefreshState replaces the earlier bad-quality state with
            // InactiveSubscription, unlike SetState's precedence in the last test.
            state.RefreshState(ValueWith(QualityEnum.Good, false), false);
            Assert.Equal(ErrorMessages.ParameterInactiveSubscription, state.StateInformation);
        }

        [Fact]
        public void QualityRefreshDoesNotHideAnEditOfAModifiedParameter()
        {
            var state = new ParameterState();
            // An edit error is set first.
            state.SetState(ParameterStateEnum.InvalidInput);

            // With the modified flag true, a good-quality refresh leaves InvalidInput showing;
            // with the flag false, the same refresh gives Ready.
            state.RefreshState(ValueWith(QualityEnum.Good, true), true);
            Assert.Equal(ParameterStateEnum.InvalidInput, state.State);

            state.RefreshState(ValueWith(QualityEnum.Good, true), false);
            Assert.Equal(ParameterStateEnum.Ready, state.State);
        }

        [Fact]
        public void HigherStatesWinEditAndWriteResultsAlwaysShowAndRevertGoesBackOne()
        {
            var state = new ParameterState();
            state.SetState(ParameterStateEnum.BadValueQuality);

            // UncertainValueQuality ranks below BadValueQuality, so it does not replace it.
            state.SetState(ParameterStateEnum.UncertainValueQuality);
            Assert.Equal(ParameterStateEnum.BadValueQuality, state.State);

            // Write states replace a quality state regardless of rank.
            state.SetState(ParameterStateEnum.WritePending);
            Assert.Equal(ParameterStateEnum.WritePending, state.State);

            state.SetState(ParameterStateEnum.ErrorWriting);
            Assert.Equal(ParameterStateEnum.ErrorWriting, state.State);

            // A revert steps back one state only, from ErrorWriting to WritePending, not to
            // BadValueQuality.
            state.RevertState();
            Assert.Equal(ParameterStateEnum.WritePending, state.State);
        }
    }
}

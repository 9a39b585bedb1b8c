/*
 * Tests drive a parameter view model through its edit path against a fake device node, a fake
 * action service and an event aggregator. They then check what the node received, which
 * pending-write notices were published, and what state, value and balloon message remain. Create
 * builds a fresh fixture for each test, and each edit test first seeds a device value with
 * TakeDeviceValue, so a refused write has a value to fall back to. A time parameter with a
 * published range checks the bounds of an edit, and the last tests cover the edit mask built from
 * a display format and the text conversion the editors use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.Events;
using Xunit;

namespace UidRendererCommon.Tests
{
    /// <summary>
    /// The edit rules every parameter view model (integer, float, enumerated, string ...) rests
    /// on: the mask an edit is checked against, the write of an edit with its pre-edit actions,
    /// the pending-write notice, and what a refused write leaves behind.
    /// </summary>
    public class ParameterEditTests
    {
        /// <summary>
        /// Builds one parameter over a node whose label is "Upper range value". Its pending-write
        /// notices are collected into a list through an aggregator subscription made with
        /// ThreadOption.PublisherThread, and the tests read that list straight after awaiting the
        /// write.
        /// </summary>
        private static (TestParameterViewModel Parameter, FakeParameterNode Node, FakeActionService Actions, List<ParameteWithPendingWriteData> Pending) Create()
        {
            var node = new FakeParameterNode("PV_RANGE_HI", "Upper range value");
            var actions = new FakeActionService();
            var eventAggregator = new TestEventAggregator();
            var pending = new List<ParameteWithPendingWriteData>();
            eventAggregator.GetEvent<ParameteWithPendingWriteNotificationEvent>().Subscribe(pending.Add, ThreadOption.PublisherThread, true, null);
            var parameter = new TestParameterViewModel(node, actions, new ListLogger(), eventAggregator);
            return (parameter, node, actions, pending);
        }

        [Fact]
        public async Task EditIsWrittenToTheDeviceAndThePendingWriteEnds()
        {
            var (parameter, node, _, pending) = Create();
            // Seeds 10.0 as the valid device value before any edit.
            parameter.TakeDeviceValue(10.0);

            // Only this test calls AssessEditBehavior before writing; the other tests write
            // without it and still see the write path work.
            parameter.AssessEditBehavior();
            await parameter.InvokeActionsAndWriteAsync(42.5);

            // Exactly one write reaches the node, and it carries the edited value unchanged.
            Assert.Equal(new object[] { 42.5 }, node.WrittenValues);
            // Exactly two notices, in order: a pending write starts (true), then ends (false).
            Assert.Equal(new[] { true, false }, pending.Select(p => p.HasPendingWrite));
            // The notice carries the view model itself, so a subscriber can tell which parameter
            // is pending.
            Assert.Same(parameter, pending[0].Parameter);
            Assert.Equal(ParameterStateEnum.SuccessfullyWritten, parameter.ParameterStatus.State);
            // After a successful write the view model holds the written value, 42.5, as a valid
            // value.
            Assert.True(parameter.Value.IsValid);
            Assert.Equal(42.5, parameter.Value.Data);
        }

        [Fact]
        public async Task RefusedWriteRevertsTheValueAndShowsTheDeviceReason()
        {
            var (parameter, node, _, _) = Create();
            parameter.TakeDeviceValue(10.0);
            // With a failure status set, the node is expected to record the attempt and refuse it,
            // giving this text as its reason.
            node.WriteFailure = new Status("Value out of range", StatusType.Failure, false);

            await parameter.InvokeActionsAndWriteAsync(1e9);

            Assert.Equal(new object[] { 1e9 }, node.WrittenValues);
            // The refused 1e9 is dropped: the value goes back to the seeded 10.0 but is marked
            // invalid.
            Assert.Equal(10.0, parameter.Value.Data);
            Assert.False(parameter.Value.IsValid);
            Assert.NotEqual(ParameterStateEnum.SuccessfullyWritten, parameter.ParameterStatus.State);
            // The balloon shows the generic writing-error text first, followed by the device's own
            // reason.
            Assert.StartsWith(ErrorMessages.ParameterErrorWriting, parameter.PopupBalloonInfoData.BalloonMessage);
            Assert.Contains("Value out of range", parameter.PopupBalloonInfoData.BalloonMessage);
        }

        [Fact]
        public async Task MissingValueIsRefusedWithoutWriting()
        {
            var (parameter, node, _, _) = Create();
            parameter.TakeDeviceValue(10.0);

            // A null edit never reaches the node; it ends in InvalidInput with the invalid-value
            // message alone.
            await parameter.InvokeActionsAndWriteAsync(null);

            Assert.Empty(node.WrittenValues);
            Assert.False(parameter.Value.IsValid);
            Assert.Equal(ParameterStateEnum.InvalidInput, parameter.ParameterStatus.State);
            Assert.Equal(ErrorMessages.InvalidParameterValue, parameter.PopupBalloonInfoData.BalloonMessage);
        }

        [Fact]
        public async Task PreEditActionsRunFirstAndAFailedOneStopsTheWrite()
        {
            var (parameter, node, actions, _) = Create();
            // One pre-edit action on the node, with the action service set to report failure.
            node.PreEditActions.Add(new FakeAction("CheckRange"));
            parameter.TakeDeviceValue(10.0);
            actions.Succeeds = false;

            await parameter.InvokeActionsAndWriteAsync(20.0);

            // The service is asked once, under the parameter's label, with the node's own action
            // object as the only action.
            Assert.Single(actions.Invoked);
            Assert.Equal("Upper range value", actions.Invoked[0].Label);
            Assert.Same(node.PreEditActions[0], actions.Invoked[0].Actions.Single());
            // The failed pre-edit action stops the write, and the view model's flag records the
            // failure.
            Assert.Empty(node.WrittenValues);
            Assert.False(parameter.IsPreEditActionSuccessfullyExecuted);
        }

        [Fact]
        public async Task PostEditActionsRunOnlyAfterASuccessfulWrite()
        {
            var (parameter, node, actions, _) = Create();
            node.PostEditActions.Add(new FakeAction("Recalculate"));
            parameter.TakeDeviceValue(10.0);

            // The node has no pre-edit actions here, so any invocation seen must be a post-edit
            // one.
            node.WriteFailure = new Status("Write refused", StatusType.Failure, false);
            await parameter.InvokeActionsAndWriteAsync(11.0);
            // A refused write runs no post-edit actions.
            Assert.Empty(actions.Invoked);

            node.WriteFailure = null;
            // Once the failure is cleared, the next write succeeds and runs the post-edit action
            // exactly once.
            await parameter.InvokeActionsAndWriteAsync(12.0);
            Assert.Single(actions.Invoked);
            Assert.Same(node.PostEditActions[0], actions.Invoked[0].Actions.Single());
        }

        /// <summary>
        /// Subclass that reaches the time view model's base constructor with a fresh fake action
        /// service and logger; the null and false arguments are passed as they stand.
        /// </summary>
        private sealed class TestTimeParameter : TimeParameterViewModel
        {
            public TestTimeParameter(FakeParameterNode node)
                : base(null, new FakeActionService(), null, node, false, new ListLogger(), new TestEventAggregator(), false)
            {
            }
        }

        [Fact]
        public async Task TimeOnTheBoundOfItsRangeIsWritten()
        {
            var node = new FakeParameterNode("DELAY", "Delay");
            // Before editing, a single range from zero to one minute is published to the
            // parameter's ListOfRanges facade.
            var parameter = new TestTimeParameter(node);
            ((AttributeViewModelFacade)parameter.ListOfRanges).Publish(new PublishResult(new SystemId("DELAY"), new Status(null, StatusType.Success, true),
                "ListOfRanges", new List<MinMaxPair> { new MinMaxPair(TimeSpan.Zero, TimeSpan.FromMinutes(1)) }, null, null));

            // One minute sits exactly on the upper bound and is written; two minutes lies outside
            // and is refused.
            await parameter.InvokeActionsAndWriteAsync(TimeSpan.FromMinutes(1));
            await parameter.InvokeActionsAndWriteAsync(TimeSpan.FromMinutes(2));

            // Only the in-range value reached the node, so the upper bound is inclusive.
            Assert.Equal(new object[] { TimeSpan.FromMinutes(1) }, node.WrittenValues);
        }

        /// <summary>
        /// Cases: "8.3f" accepts a value with three decimals, "X4" accepts lowercase hex "ff", and
        /// the integer format "d" refuses a decimal point.
        /// </summary>
        [Theory]
        [InlineData("8.3f", "12345.678", true)]
        [InlineData("X4", "ff", true)]
        [InlineData("d", "1.5", false)]
        public void EditMaskFromTheDisplayFormatAcceptsOrRefusesTheTypedText(string displayFormat, string typed, bool accepted)
        {
            var (parameter, _, _, _) = Create();

            string mask = parameter.Mask(displayFormat, out _);

            // Wrapping the mask in ^( )$ makes it match the whole text; without the anchors, "1.5"
            // would match on its leading "1" alone.
            Assert.Equal(accepted, Regex.IsMatch(typed, "^(" + mask + ")$"));
        }

        [Fact]
        public void HexDisplayFormatSwitchesTheUnderlyingFormat()
        {
            var (parameter, _, _, _) = Create();

            // The out argument gives the underlying format: "#x" turns into "#X", and "X2" becomes
            // plain "X" with its width dropped.
            parameter.Mask("#x", out string plain);
            Assert.Equal("#X", plain);
            parameter.Mask("X2", out string upper);
            Assert.Equal("X", upper);
        }

        [Fact]
        public void TypedTextOfAnEditorGoesBackAsTheTypeOfTheValue()
        {
            // the date, time, duration and index editors show the value as text and give the typed text back as the
            // value's type (113's ValueToTargetTypeConverter, through this conversion)
            var date = new DateTime(2020, 6, 1);
            // A value converted to string and back must return equal, so the text form keeps every
            // part the value needs.
            Assert.Equal(date, CommonConverter.ConvertToTargetType(CommonConverter.ConvertToTargetType(date, typeof(string)), typeof(DateTime)));
            // A 90-minute duration is shown in hh:mm:ss form as "01:30:00", and that same text
            // converts back to 90 minutes.
            Assert.Equal("01:30:00", CommonConverter.ConvertToTargetType(TimeSpan.FromMinutes(90), typeof(string)));
            Assert.Equal(TimeSpan.FromMinutes(90), CommonConverter.ConvertToTargetType("01:30:00", typeof(TimeSpan)));

            // text that is no duration stays text (which the device refuses)
            Assert.Equal("soon", CommonConverter.ConvertToTargetType("soon", typeof(TimeSpan)));
        }
    }
}

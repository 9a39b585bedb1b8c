/*
 * Exercises the device action dialogs end to end against an ActionStack. Each test bootstraps a
 * dialog and lets it invoke the mocked device method. It then plays the device by calling request
 * methods on the callback that method received. Finally it reads the answer the dialog sends back
 * from the stack's Configuration. Answers pass through the real response callbacks, and Next waits
 * up to 30 seconds for them, so a missing answer fails with a message rather than hanging. The
 * user, discreet and unsolicited bootstrappers are covered, along with scan blocking and the
 * acknowledgement, selection, input, UID and delay requests.
 */
using System;
using System.Linq;
using System.Threading;
using Moq;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Common.ViewModels.ResponseObject;
using Velledex.DeviceUI.Actions.Implementation.ViewModels;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace DeviceActions.Tests
{
    public class ActionDialogTests
    {
        /// <summary>Bootstraps the user action dialog as a screen does and lets it start the method.</summary>
        private static UserActionViewModel StartUserAction(ActionStack stack)
        {
            // A scan tracker that never reports a scan in progress keeps the invoke from being
            // held back.
            var dialog = Assert.IsType<UserActionViewModel>(
                new UserActionBootstrapper(stack.Logger, ActionStack.NoScan(), stack.Events).Bootstrap(stack.HostServices));
            dialog.InvokeActionCommand.Execute(null);
            // Invocation can happen on another thread, so the helper blocks until the mocked
            // InvokeAction has stored the callback in stack.Device; using Device earlier could
            // find it null.
            Assert.True(stack.WaitInvoked(), "the device's method was not invoked");
            return dialog;
        }

        [Fact]
        public void UserAction_AcknowledgementGoesBackToTheConfiguration()
        {
            var stack = new ActionStack();
            var dialog = StartUserAction(stack);
            // The dialog hands itself to the device as the request callback, so the device's
            // requests land directly on this view model.
            Assert.Same(dialog, stack.Device);

            stack.Device.AcknowledgementRequest(new AcknowledgementRequestSpecifier(stack.ActionId, 1,
                ActionStateEnum.WaitingForFeedback, null, "Loop current will change", stack.SimpleCallback(), stack.Information));
            // A plain acknowledgement needs no response object; only the button row changes.
            Assert.Null(dialog.ResponseObject);
            Assert.Equal(new[] { "Next", "Cancel" }, dialog.DynamicButtons.Select(b => b.Label));

            dialog.InvokeActionCommand.Execute(null);
            // Invoking while an acknowledgement is pending answers Next, which reaches the
            // configuration as a response with no abort.
            Assert.Equal(AbortTypeEnum.None, stack.Configuration.Next<SimpleActionConfigureResponse>().Abort);
        }

        [Fact]
        public void UserAction_SelectionBecomesASelectionViewModelAndTheChosenIndexIsSent()
        {
            var stack = new ActionStack();
            var dialog = StartUserAction(stack);

            stack.Device.SelectionRequest(new SelectionRequestSpecifier(stack.ActionId, 1, ActionStateEnum.WaitingForFeedback, null, "Choose the test",
                new[] { new SelectionItem { Item = "4 mA", Index = 0 }, new SelectionItem { Item = "20 mA", Index = 1 } },
                new SelectionResponseCallback(stack.Configuration, stack.Logger), stack.Information));
            var selection = Assert.IsType<SelectionItemViewModel>(dialog.ResponseObject);
            // The selected index, not the item text, is what gets sent: choosing "20 mA" (Index 1)
            // yields answer.Index 1u.
            selection.SelectedIndex = 1;

            dialog.InvokeActionCommand.Execute(null);
            var answer = stack.Configuration.Next<SelectionConfigureResponse>();
            Assert.Equal(AbortTypeEnum.None, answer.Abort);
            Assert.Equal(1u, answer.Index);
        }

        [Fact]
        public void UserAction_InputBecomesAnInputViewModelAndTheEnteredValueIsSent()
        {
            var stack = new ActionStack();
            var dialog = StartUserAction(stack);

            stack.Device.InputLocalRequest(new InputLocalRequestSpecifier(stack.ActionId, 1, ActionStateEnum.WaitingForFeedback, null, "Enter the applied current",
                4.0f, new InputLocalResponseCallback(stack.Configuration, stack.Logger), stack.Information));
            var input = Assert.IsType<InputLocalVariableViewModel>(dialog.ResponseObject);
            // The request's value becomes the view model's starting value; the user's change to
            // 12.5 is what gets sent.
            Assert.Equal(4.0f, input.Value);
            input.Value = 12.5f;

            dialog.InvokeActionCommand.Execute(null);
            var answer = stack.Configuration.Next<InputConfigureResponse>();
            Assert.Equal(AbortTypeEnum.None, answer.Abort);
            Assert.Equal(12.5f, answer.Value);
        }

        [Fact]
        public void UserAction_AbortAnswersWithAUserAbortAndTheDevicesAbortEndsTheMethod()
        {
            var stack = new ActionStack();
            var dialog = StartUserAction(stack);
            stack.Device.AcknowledgementRequest(new AcknowledgementRequestSpecifier(stack.ActionId, 1,
                ActionStateEnum.WaitingForFeedback, null, "Loop current will change", stack.SimpleCallback(), stack.Information));

            dialog.AbortActionCommand.Execute(null);
            // The abort command only answers the pending request with UserAbort; the dialog still
            // waits for the device to confirm.
            Assert.Equal(AbortTypeEnum.UserAbort, stack.Configuration.Next<SimpleActionConfigureResponse>().Abort);

            // Once the device reports Aborted after a user abort, the state stays Aborted, the
            // busy flag clears and the pending response object is dropped.
            stack.Device.UpdateState(new UpdateStateSpecifer(stack.ActionId, 2, ActionStateEnum.Aborted, null, stack.Information));
            Assert.Equal(ActionStateEnum.Aborted, dialog.State);
            Assert.False(dialog.IsBusy);
            Assert.Null(dialog.ResponseObject);
        }

        [Fact]
        public void UserAction_UidRequestIsRenderedAndItsButtonSendsItsIndex()
        {
            var stack = new ActionStack();
            var renderer = Mock.Of<IUidRenderer>();
            var uid = Mock.Of<IUid>();
            // The setup matches only this uid with the default layout, so the returned renderer
            // proves the request's own UID was rendered.
            stack.Renderers.Setup(r => r.Bootstrap(uid, LayoutFormat.Default, It.IsAny<ILogger>(), It.IsAny<IHostServices>(), It.IsAny<IRendererBehavior>()))
                .Returns(renderer);
            var dialog = StartUserAction(stack);

            stack.Device.UidRequest(new UidRequestSpecifier(stack.ActionId, 1, ActionStateEnum.WaitingForFeedback, null, uid,
                new[] { new SelectionItem { Item = "Abort", Index = 0 }, new SelectionItem { Item = "Continue", Index = 1 } },
                new SelectionResponseCallback(stack.Configuration, stack.Logger), stack.Information));
            var request = Assert.IsType<UidRequestViewModel>(dialog.ResponseObject);
            Assert.Same(renderer, request.Renderer);
            // One button per selection item, in item order, followed by Cancel.
            Assert.Equal(new[] { "Abort", "Continue", "Cancel" }, dialog.DynamicButtons.Select(b => b.Label));

            // Button 1 is "Continue", whose item Index is 1, so the answer carries Index 1u.
            dialog.DynamicButtons[1].Command.Execute(null);
            var answer = stack.Configuration.Next<SelectionConfigureResponse>();
            Assert.Equal(AbortTypeEnum.None, answer.Abort);
            Assert.Equal(1u, answer.Index);
        }

        [Fact]
        public void UserAction_ClosingWhileTheDeviceWaitsAbortsButAfterCompletionNextFinishes()
        {
            var stack = new ActionStack();
            var dialog = StartUserAction(stack);
            stack.Device.AcknowledgementRequest(new AcknowledgementRequestSpecifier(stack.ActionId, 1,
                ActionStateEnum.WaitingForFeedback, null, "Confirm", stack.SimpleCallback(), stack.Information));
            // Closing while a request is pending answers it with UserAbort, just as the abort
            // command does.
            dialog.CloseActionCommand.Execute(null);
            Assert.Equal(AbortTypeEnum.UserAbort, stack.Configuration.Next<SimpleActionConfigureResponse>().Abort);

            // A fresh stack keeps the first half's answer out of the second half's Answers.
            stack = new ActionStack();
            dialog = StartUserAction(stack);
            var closed = new System.Collections.Concurrent.BlockingCollection<ActionStateEnum>();
            var screen = new object();
            // The callback filters on the host state so it only records closes reported for this
            // screen object.
            dialog.RegisterCloseNotificationCallback((state, hostState) => { if (hostState == screen) closed.Add(state); }, screen);
            stack.Device.UpdateState(new UpdateStateSpecifer(stack.ActionId, 1, ActionStateEnum.Completed, null, stack.Information));
            Assert.False(dialog.IsBusy);

            // After completion, the invoke command finishes the dialog: it reports Completed to
            // the close callback.
            dialog.InvokeActionCommand.Execute(null);
            Assert.True(closed.TryTake(out var final, ActionStack.Wait), "the dialog did not finish");
            Assert.Equal(ActionStateEnum.Completed, final);
            // No answer is sent to the configuration, because no request is pending once the
            // method has completed.
            Assert.Empty(stack.Configuration.Answers);
        }

        [Fact]
        public void UserAction_TheDevicesOwnAbortIsShownAsAnError()
        {
            var stack = new ActionStack();
            var dialog = StartUserAction(stack);

            stack.Device.UpdateState(new UpdateStateSpecifer(stack.ActionId, 1, ActionStateEnum.Aborted, null, stack.Information));
            // An Aborted state the user did not ask for is shown as Error, unlike the user abort
            // test where the same update leaves Aborted.
            Assert.Equal(ActionStateEnum.Error, dialog.State);
        }

        [Fact]
        public void UserAction_DelayCountsDownAndGoesOnByItself()
        {
            var stack = new ActionStack();
            var dialog = StartUserAction(stack);

            stack.Device.DelayRequest(new DelayRequestSpecifier(stack.ActionId, 1, ActionStateEnum.TimeDelay, null, "Waiting", 2,
                stack.SimpleCallback(), stack.Information));
            var delay = Assert.IsType<DelayRequestViewModel>(dialog.ResponseObject);
            // The delay value 2 from the request becomes the view model's Timer.
            Assert.Equal(2u, delay.Timer);

            // No command is executed here: the dialog sends the answer by itself once its
            // countdown from 2 reaches 0, and Next waits for it.
            Assert.Equal(AbortTypeEnum.None, stack.Configuration.Next<SimpleActionConfigureResponse>().Abort);
            Assert.Equal(0u, delay.Counter);
        }

        [Fact]
        public void UserAction_WaitsForARunningScanBeforeItInvokesTheMethod()
        {
            var stack = new ActionStack();
            var scanning = true;
            var scan = new Mock<Velledex.DeviceScreens.Interfaces.IScanDeviceProgressTracker>();
            // The lambda reads the captured flag on every call, so changing scanning later changes
            // what the tracker reports.
            scan.Setup(t => t.IsInProgress()).Returns(() => scanning);
            var dialog = new UserActionBootstrapper(stack.Logger, scan.Object, stack.Events).Bootstrap(stack.HostServices);

            dialog.InvokeActionCommand.Execute(null);
            // A fixed pause rather than a wait, because the check is that nothing happens: after
            // 500 ms the method still has not been invoked.
            Thread.Sleep(500);
            Assert.Null(stack.Device);
            Assert.Equal(ActionProcessStateEnum.Blocked, dialog.ProcessState);

            // The flag is cleared before the completion event is published, so the tracker already
            // reports no scan when the dialog reacts to the event.
            scanning = false;
            stack.Events.GetEvent<Velledex.DeviceScreens.Common.Events.ScanDeviceCompletedEvent>().Publish(null);
            Assert.True(stack.WaitInvoked(), "the method was not invoked after the scan");
        }

        [Fact]
        public void DiscreetAction_ShowsItsWindowOnlyWhenTheDeviceAsks()
        {
            var stack = new ActionStack();
            var window = new Mock<IActionUiRequestHandler>();
            var dialog = Assert.IsType<DiscreetUserActionViewModel>(
                new DiscreetActionBootstrapper(window.Object, stack.HostServices.UidActions, stack.Logger, stack.Events).Bootstrap(stack.HostServices));
            var screen = new object();
            // The registered host state, the screen object, is what the window is later shown
            // with.
            dialog.RegisterCloseNotificationCallback((state, hostState) => { }, screen);

            dialog.InvokeActionCommand.Execute(null);
            Assert.True(stack.WaitInvoked(), "the device's method was not invoked");
            // A discreet action runs its method without opening a window.
            window.Verify(w => w.ShowWindow(It.IsAny<object>()), Times.Never());

            stack.Device.AcknowledgementRequest(new AcknowledgementRequestSpecifier(stack.ActionId, 1,
                ActionStateEnum.WaitingForFeedback, null, "Confirm", stack.SimpleCallback(), stack.Information));
            // The first request from the device opens the window for the registered screen.
            window.Verify(w => w.ShowWindow(screen), Times.AtLeastOnce());

            dialog.InvokeActionCommand.Execute(null);
            Assert.Equal(AbortTypeEnum.None, stack.Configuration.Next<SimpleActionConfigureResponse>().Abort);
        }

        [Fact]
        public void UnsolicitedUi_ADeviceInitiatedRequestIsShownAndAnswered()
        {
            var stack = new ActionStack();
            var window = new Mock<IActionUiRequestHandler>();
            var dialog = Assert.IsType<UnsolicitedUiViewModel>(
                new UnsolicitedUiActionBootstrapper(window.Object, null, stack.Logger, stack.Events).Bootstrap(stack.HostServices));
            dialog.RegisterCloseNotificationCallback((state, hostState) => { }, new object());

            dialog.AcknowledgementRequest(new AcknowledgementRequestSpecifier(stack.ActionId, 1,
                ActionStateEnum.WaitingForFeedback, null, "Device needs attention", stack.SimpleCallback(), stack.Information));
            window.Verify(w => w.ShowWindow(It.IsAny<object>()), Times.AtLeastOnce());
            // The dialog is shown and answered without ever invoking the stack's method.
            stack.Method.Verify(m => m.InvokeAction(It.IsAny<Velledex.CCS.Client.Interfaces.IActionRequestCallback>(), It.IsAny<object>()), Times.Never());

            dialog.InvokeActionCommand.Execute(null);
            Assert.Equal(AbortTypeEnum.None, stack.Configuration.Next<SimpleActionConfigureResponse>().Abort);
        }
    }
}

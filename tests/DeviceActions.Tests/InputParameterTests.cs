/*
 * Checks that an input parameter request is validated by the parameter view models from the
 * renderer's factory before anything reaches the device node. The dialog is started through host
 * services that carry the renderer's parameter factory and host instead of mocks. The device is
 * then played with a float node limited to -10..100. A value outside the range is refused and
 * marks the value invalid; a value inside it is written, and the invoke then answers the device
 * with Success.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Moq;
using UidRendererImplementations.Tests;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace DeviceActions.Tests
{
    public class InputParameterTests
    {
        [Fact]
        public async Task UserAction_AnInputOutOfRangeIsRefusedBeforeItIsSentAndOneInRangeIsSent()
        {
            var stack = new ActionStack();
            // the dialog's parameter view models come from the renderer's own factory (097 joining 071/072)
            var renderer = new Renderer();
            // Same shape as the stack's own host services, except that the parameter factory and
            // host come from the renderer.
            var services = new ActionHostServices("Set upper range", stack.Logger, new List<IActionBase> { stack.Method.Object },
                stack.Renderers.Object, renderer.Parameters, renderer.Host, Mock.Of<IRendererBehavior>(), false);
            var dialog = new UserActionBootstrapper(stack.Logger, ActionStack.NoScan(), stack.Events).Bootstrap(services);
            dialog.InvokeActionCommand.Execute(null);
            Assert.True(stack.WaitInvoked(), "the device's method was not invoked");

            var node = new FakeParameterNode("PV_UPPER", "Upper range value", VariableTypeEnum.Float);
            node.Attributes["DisplayFormat"] = "%.2f";
            // A single range pair from -10.0 to 100.0 sets the limits the parameter view model
            // checks against.
            node.Attributes["ListOfRanges"] = new List<MinMaxPair> { new MinMaxPair(-10.0f, 100.0f) };
            node.Attributes["Value"] = 12.5f;
            var answers = new BlockingCollection<ParameterInputActionResponseCode>();
            var callback = new Mock<IParameterInputActionResponseCallback>();
            callback.Setup(c => c.BeginRespondAction(It.IsAny<ParameterInputActionResponse>(), It.IsAny<AsyncCallback>(), It.IsAny<object>()))
                .Returns<ParameterInputActionResponse, AsyncCallback, object>((answer, done, state) =>
                {
                    answers.Add(answer.ReponseCode);
                    var result = new TaskCompletionSource<object>(state);
                    result.SetResult(null);
                    done(result.Task);
                    return result.Task;
                });
            callback.Setup(c => c.EndRespondAction(It.IsAny<IAsyncResult>())).Returns(new Status(null, StatusType.Success, true));

            dialog.InputParameterRequest(new InputParameterRequestSpecifier(stack.ActionId, 1, ActionStateEnum.WaitingForFeedback, null,
                "Enter the upper range value", node, callback.Object, stack.Information));
            // A float node becomes the float arithmetic parameter view model.
            var parameter = Assert.IsType<FloatArithmeticParameterViewModel>(dialog.ResponseObject);

            await parameter.InvokeActionsAndWriteAsync(150.5f);
            // 150.5 lies above 100.0, so nothing is written to the node and the value is marked
            // invalid.
            Assert.Empty(node.WrittenValues);
            Assert.False(parameter.Value.IsValid);

            await parameter.InvokeActionsAndWriteAsync(99.5f);
            // 99.5 lies inside -10..100 and is the only value written to the node.
            Assert.Equal(new object[] { 99.5f }, node.WrittenValues);

            dialog.InvokeActionCommand.Execute(null);
            // The answer goes to the request's own callback, not to the stack's Configuration.
            Assert.True(answers.TryTake(out var code, ActionStack.Wait), "no answer reached the device");
            Assert.Equal(ParameterInputActionResponseCode.Success, code);
        }
    }
}

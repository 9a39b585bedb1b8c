/*
 * Invokes the device's write_message_method through its online view, with the test acting as the
 * host. AnsweringCallback queues every request the client relays and answers acknowledgements and
 * parameter inputs on the spot, which is all this method needs to finish. The test drains the
 * queue until the action's final state, keeping state updates apart from prompts. It then checks
 * the acknowledgement's text against the message read beforehand, and that exactly one parameter
 * input was asked for.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ValueData;
using Xunit;
using DeviceModelContext = DeviceHost.ModelContext;

namespace ClientModel.Tests
{
    /// <summary>PT-301's method write_message_method run through the client's action node of DeviceHost's stack.</summary>
    [Collection("Device stack")]
    public class DeviceStackClientMethodTests : IClassFixture<DeviceStackFixture>
    {
        /// <summary>
        /// The whole method run, prompts included, must end within this time.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(120);
        private readonly DeviceStackFixture _stack;

        public DeviceStackClientMethodTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        /// <summary>The host's side of a method: every request the client relays, in arrival order, answered as it comes.</summary>
        private sealed class AnsweringCallback : IActionRequestCallback
        {
            /// <summary>
            /// Every callback adds its request here before answering, so the queue keeps arrival
            /// order across all request kinds.
            /// </summary>
            public readonly BlockingCollection<BaseActionSpecifier> Requests = new BlockingCollection<BaseActionSpecifier>();

            public void UpdateState(UpdateStateSpecifer specifier) => Requests.Add(specifier);

            public void InfoRequest(InfoRequestSpecifier specifier) => Requests.Add(specifier);

            public void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier)
            {
                Requests.Add(specifier);
                // Begin and End are called back to back, so the answer is given before the
                // callback returns; the completion callback passed to Begin does nothing because
                // End already waits for the result.
                specifier.SimpleActionResponseCallback.EndRespondAction(specifier.SimpleActionResponseCallback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.None), _ => { }, null));
            }

            public void InputParameterRequest(InputParameterRequestSpecifier specifier)
            {
                Requests.Add(specifier);
                specifier.ParameterInputActionResponseCallback.EndRespondAction(
                    specifier.ParameterInputActionResponseCallback.BeginRespondAction(new ParameterInputActionResponse(ParameterInputActionResponseCode.Success), _ => { }, null));
            }

            /// <summary>
            /// Delay, selection, local input and UID requests are queued but never answered.
            /// </summary>
            public void DelayRequest(DelayRequestSpecifier specifier) => Requests.Add(specifier);

            public void SelectionRequest(SelectionRequestSpecifier specifier) => Requests.Add(specifier);

            public void InputLocalRequest(InputLocalRequestSpecifier specifier) => Requests.Add(specifier);

            public void UidRequest(UidRequestSpecifier specifier) => Requests.Add(specifier);
        }

        [Fact]
        public void Action_InvokeAction_WithItsPromptsAnswered_RunsToCompletion()
        {
            var view = _stack.Models.Create<IOnlineDeviceView, DeviceSpecifier>(DeviceStackFixture.Hart, new DeviceModelContext());
            var action = view.GetAction("write_message_method");
            Assert.True(action.Status.IsSuccessful, action.Status.Describe());
            // The message is read before the method runs, so the prompt can be compared with the
            // value the device held.
            var message = view.GetParameter("message").Data.GetValue(0);
            Assert.True(message.Status.IsSuccessful, message.Status.Describe());
            var callback = new AnsweringCallback();

            // The returned data is the action id that the final state update must carry.
            var invoked = action.Data.InvokeAction(callback, "host state");

            Assert.True(invoked.Status.IsSuccessful, invoked.Status.Describe());
            var prompts = new List<BaseActionSpecifier>();
            ActionStateEnum? ended = null;
            var deadline = DateTime.UtcNow + Wait;
            // All waits share one deadline. When it passes, TryTake returns at once with nothing,
            // and the loop ends with ended still null, which fails the check after the loop.
            while (ended == null && callback.Requests.TryTake(out var request, TimeSpan.FromTicks(Math.Max(0, (deadline - DateTime.UtcNow).Ticks))))
            {
                Assert.Equal("host state", request.ClientState);
                // Only Completed and Aborted end the run; other state updates are skipped and
                // never counted as prompts.
                if (request is UpdateStateSpecifer state && (state.ActionState == ActionStateEnum.Completed || state.ActionState == ActionStateEnum.Aborted))
                {
                    Assert.Equal(invoked.Data, state.ActionId);
                    ended = state.ActionState;
                }
                else if (!(request is UpdateStateSpecifer))
                {
                    prompts.Add(request);
                }
            }

            // Both an Aborted run and a timeout fail here.
            Assert.Equal(ActionStateEnum.Completed, ended);
            // %{message} in the acknowledgement: the device's message, asked of the host
            Assert.Contains("The device's message is: " + ((string)((Value)message.Data).Data).TrimEnd(), Assert.IsType<AcknowledgementRequestSpecifier>(prompts.First()).Prompt);
            // the parameter the method asks for comes to the host as the client's parameter, read from the device
            var input = Assert.Single(prompts.OfType<InputParameterRequestSpecifier>());
            Assert.NotNull(input.Parameter);
        }
    }
}

using System;
using System.Collections.Generic;
using DeviceHost;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>
    /// A method invoked while another runs on the device is queued by 051's DeviceActionManager: the invoke answers at
    /// once, the caller gets a Queued state update naming the method's node, and the queued method starts when the
    /// running one ends.
    /// </summary>
    public partial class InformationModelMethodTests
    {
        [Fact]
        public void InvokeAction_WhileTheMethodIsHeldAtItsFirstPrompt_IsQueuedAndRunsAfterItEnds()
        {
            IActivityManager manager = _im.Manager;
            var requests = _im.Stack.ActionRequests.Requests;
            var until = DateTime.UtcNow + Timeout;

            ActionId first = Invoke(manager, "first");
            var firstPrompt = (AcknowledgementRequestSpecifier)Next(requests, until, r => r is AcknowledgementRequestSpecifier a && a.ActionId == first);

            ActionId second = Invoke(manager, "second");
            var queued = (UpdateStateSpecifer)Next(requests, until, r => r is UpdateStateSpecifer s && s.ActionId == second);
            Assert.Equal(ActionStateEnum.Queued, queued.ActionState);
            Assert.NotNull(queued.ActionContextNodeId);

            // the first method goes on when its prompt is answered; the second starts only after it has ended
            var order = new List<string>();
            Acknowledge(firstPrompt);
            bool secondEnded = false;
            while (!secondEnded && requests.TryTake(out var request, Remaining(until)))
            {
                switch (request)
                {
                    case AcknowledgementRequestSpecifier acknowledge:
                        order.Add((acknowledge.ActionId == second ? "second" : "first") + " prompt");
                        Acknowledge(acknowledge);
                        break;
                    case InputParameterRequestSpecifier input:
                        input.ResponseCallback.EndRespondAction(input.ResponseCallback.BeginRespondAction(new ParameterInputActionResponse(ParameterInputActionResponseCode.Success), _ => { }, null));
                        break;
                    case UpdateStateSpecifer state when state.ActionState == ActionStateEnum.Completed || state.ActionState == ActionStateEnum.Aborted:
                        // (Completed is printed under another of its names by Mono)
                        order.Add((state.ActionId == second ? "second " : "first ") + (state.ActionState == ActionStateEnum.Completed ? "Completed" : "Aborted"));
                        secondEnded = state.ActionId == second;
                        break;
                }
            }

            Assert.Equal(new[] { "first Completed", "second prompt", "second Completed" }, order);
        }

        /// <summary>
        /// A method's parameter input leaves a user-input step under its execution, cancelled when answered; once the
        /// method has ended that step is gone, so the next method invoked from the same workspace starts (not refused).
        /// </summary>
        [Fact]
        public void InvokeAction_AfterAMethodThatAskedForInputHasEnded_Starts()
        {
            IActivityManager manager = _im.Manager;
            var requests = _im.Stack.ActionRequests.Requests;
            var until = DateTime.UtcNow + Timeout;

            foreach (var run in new[] { "first", "second" })
            {
                ActionId invoked = Invoke(manager, run);
                ActionStateEnum? ended = null;
                while (ended == null && requests.TryTake(out var request, Remaining(until)))
                {
                    switch (request)
                    {
                        case AcknowledgementRequestSpecifier acknowledge:
                            Acknowledge(acknowledge);
                            break;
                        case InputParameterRequestSpecifier input:
                            input.ResponseCallback.EndRespondAction(input.ResponseCallback.BeginRespondAction(new ParameterInputActionResponse(ParameterInputActionResponseCode.Success), _ => { }, null));
                            break;
                        case UpdateStateSpecifer state when state.ActionId == invoked && (state.ActionState == ActionStateEnum.Completed || state.ActionState == ActionStateEnum.Aborted):
                            ended = state.ActionState;
                            break;
                    }
                }

                Assert.True(ended == ActionStateEnum.Completed, run + " method did not complete");
            }
        }

        private ActionId Invoke(IActivityManager manager, string clientState)
        {
            IActionRequestCallback callback = _im.Stack.ActionRequests.CreateUnsolicitedActionRequestCallback();
            IAsyncResult pending = manager.BeginInvokeAction(new InvokeActionSpecifier(manager.RootNodeId, Method, Context, Pt301, callback, clientState), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the invoke did not complete");
            InvokeActionResult invoked = manager.EndInvokeAction(pending);
            Assert.True(invoked.Status.IsSuccessful, invoked.Status.StatusData + "");
            return invoked.ActionId;
        }

        private static void Acknowledge(AcknowledgementRequestSpecifier acknowledge) =>
            acknowledge.ResponseCallback.EndRespondAction(acknowledge.ResponseCallback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.None), _ => { }, null));

        /// <summary>The next request that matches, skipping others; fails when none came in time.</summary>
        private static object Next(System.Collections.Concurrent.BlockingCollection<object> requests, DateTime until, Func<object, bool> match)
        {
            while (requests.TryTake(out var request, Remaining(until)))
            {
                if (match(request))
                {
                    return request;
                }
            }

            throw new Xunit.Sdk.XunitException("the expected request did not arrive");
        }
    }
}

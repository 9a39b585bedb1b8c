using System;
using System.Collections.Generic;
using System.Linq;
using DeviceHost;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Xunit;

namespace InformationModelBootstrap.Tests
{
    /// <summary>
    /// PT-301's method write_message_method invoked as an activity through the ActivityManager: its prompts reach the
    /// request callback of the invoke (the host's queueing callback, DeviceStack.ActionRequests), each answer goes back
    /// through the prompt's response callback, and the method runs to its end.
    /// </summary>
    [Collection(InformationModelStackCollection.Name)]
    public partial class InformationModelMethodTests
    {
        private const string Method = "/Objects/DeviceSet/PT-301/Online/NonEdit/device_root_menu/write_message_method";
        private const string Counter = "/Objects/DeviceSet/PT-301/Online/NonEdit/diagnostic_root_menu/config_change_counter";
        private const string Message = "/Objects/DeviceSet/PT-301/Online/NonEdit/device_root_menu/message";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);
        private static readonly SystemId Pt301 = new SystemId("PT-301");
        private static readonly CallContext Context = new CallContext(new UserContext("operator"), "en", 0, "operator");

        private readonly InformationModelStack _im;

        public InformationModelMethodTests(InformationModelStack im)
        {
            _im = im;
        }

        [Fact]
        public void InvokeAction_TheDevicesMethod_ItsPromptsAnswered_RunsToItsEnd()
        {
            IActivityManager manager = _im.Manager;
            ulong changesBefore = ConfigurationChanges(manager);
            string message = ((string)Read(manager, Message)).TrimEnd();

            var (ended, prompts) = RunMethod(manager, (invoked, acknowledge) =>
                acknowledge.ResponseCallback.EndRespondAction(acknowledge.ResponseCallback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.None), _ => { }, null)));

            Assert.Equal(ActionStateEnum.Completed, ended);
            // %{message} in the acknowledgement: the device's message, asked of the host
            Assert.Contains("The device's message is: " + message, Assert.IsType<AcknowledgementRequestSpecifier>(prompts.First()).Prompt);
            Assert.Single(prompts.OfType<InputParameterRequestSpecifier>());
            // its command 17 reached the device, which counts each write as a configuration change
            Assert.True(ConfigurationChanges(manager) > changesBefore, "the method's command did not reach the device");
        }

        /// <summary>
        /// An abort of the running method reaches the configuration under the configuration's own id of the action (the
        /// one the method's node started), so the method ends Aborted before its command.
        /// </summary>
        [Fact]
        public void AbortAction_AtTheMethodsFirstPrompt_EndsItWithoutItsCommand()
        {
            IActivityManager manager = _im.Manager;
            ulong changesBefore = ConfigurationChanges(manager);
            AbortActionResult aborted = null;

            var (ended, prompts) = RunMethod(manager, (invoked, acknowledge) =>
            {
                IAsyncResult pending = manager.BeginAbortAction(new AbortActionSpecifier(invoked, Context, Pt301), _ => { }, null);
                Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the abort did not complete");
                aborted = manager.EndAbortAction(pending);
            });

            Assert.True(aborted.Status.IsSuccessful, aborted.Status.StatusData + "");
            Assert.Equal(ActionStateEnum.Aborted, ended);
            Assert.Empty(prompts.OfType<InputParameterRequestSpecifier>());
            Assert.Equal(changesBefore, ConfigurationChanges(manager));
        }

        /// <summary>
        /// Invokes the method with the host's queueing callback and takes its requests until its end: the acknowledgement
        /// goes to <paramref name="onAcknowledgement"/> (with the invoke's action id), a parameter input keeps the value
        /// shown. Gives the state it ended in and its prompts.
        /// </summary>
        private (ActionStateEnum? Ended, List<object> Prompts) RunMethod(IActivityManager manager, Action<ActionId, AcknowledgementRequestSpecifier> onAcknowledgement)
        {
            var requests = _im.Stack.ActionRequests.Requests;
            IActionRequestCallback callback = _im.Stack.ActionRequests.CreateUnsolicitedActionRequestCallback();

            IAsyncResult pending = manager.BeginInvokeAction(new InvokeActionSpecifier(manager.RootNodeId, Method, Context, Pt301, callback, "method"), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the invoke did not complete");
            InvokeActionResult invoked = manager.EndInvokeAction(pending);
            Assert.True(invoked.Status.IsSuccessful, invoked.Status.StatusData + "");
            Assert.Equal("write_message_method", invoked.Node.BrowseName);

            var prompts = new List<object>();
            ActionStateEnum? ended = null;
            var until = DateTime.UtcNow + Timeout;
            while (ended == null && requests.TryTake(out var request, Remaining(until)))
            {
                switch (request)
                {
                    case AcknowledgementRequestSpecifier acknowledge:
                        prompts.Add(acknowledge);
                        onAcknowledgement(invoked.ActionId, acknowledge);
                        break;
                    case InputParameterRequestSpecifier input:
                        prompts.Add(input);
                        input.ResponseCallback.EndRespondAction(input.ResponseCallback.BeginRespondAction(new ParameterInputActionResponse(ParameterInputActionResponseCode.Success), _ => { }, null));
                        break;
                    case UpdateStateSpecifer state when state.ActionState == ActionStateEnum.Completed || state.ActionState == ActionStateEnum.Aborted:
                        Assert.Equal(invoked.ActionId, state.ActionId);
                        ended = state.ActionState;
                        break;
                }
            }

            return (ended, prompts);
        }

        private static ulong ConfigurationChanges(IActivityManager manager) => Convert.ToUInt64(Read(manager, Counter));

        /// <summary>A parameter's value, read from the device.</summary>
        private static object Read(IActivityManager manager, string path)
        {
            IAsyncResult pending = manager.BeginRead(new ReadSpecifier(manager.RootNodeId, path, new[] { "Value" }, Context, Pt301), _ => { }, null);
            Assert.True(pending.AsyncWaitHandle.WaitOne(Timeout), "the read did not complete");
            ReadResult read = manager.EndRead(pending);
            Assert.True(read.Status.IsSuccessful && read.AttributeReadResults.Single().Status.IsSuccessful, read.Status.StatusData + "");
            return ((Value)read.AttributeReadResults.Single().AttributeValue).Data;
        }

        private static TimeSpan Remaining(DateTime until) => until - DateTime.UtcNow < TimeSpan.Zero ? TimeSpan.Zero : until - DateTime.UtcNow;
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using DeviceHost;
using HostRigs;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Implementation.ViewModels;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace DeviceActions.Tests
{
    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml) up to the client, with the HART device PT-301 whose
    /// description has the method write_message_method (acknowledge, input message, send command 17).
    /// </summary>
    public sealed class DeviceHostStack : StartedDeviceStack
    {
        public DeviceHostStack()
            : base("DeviceActions.Tests")
        {
        }
    }

    /// <summary>The user action dialog running the HART device's method through the client's method node.</summary>
    public class DeviceMethodTests : IClassFixture<DeviceHostStack>
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(90);
        private readonly DeviceHostStack _host;
        private readonly BlockingCollection<IParameterBase> _parameters = new BlockingCollection<IParameterBase>();
        private readonly IParameterViewModel _parameterViewModel = Mock.Of<IParameterViewModel>();

        public DeviceMethodTests(DeviceHostStack host)
        {
            _host = host;
        }

        /// <summary>The dialog a screen bootstraps for the device's method (the renderer and screen services are doubles).</summary>
        private UserActionViewModel Dialog()
        {
            var view = _host.Stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-301")), new ModelContext());
            var method = view.GetAction("write_message_method");
            Assert.True(method.Status.IsSuccessful, "write_message_method: " + method.Status.StatusData);
            var factory = new Mock<IParameterViewModelFactory>();
            factory.Setup(f => f.CreateParameterViewModel(It.IsAny<IParameterBase>()))
                .Callback<IParameterBase>(p => _parameters.Add(p)).Returns(_parameterViewModel);
            var logger = _host.Stack.Logger;
            var services = new ActionHostServices("Write message", logger, new List<IActionBase> { method.Data }, Mock.Of<IRendererBootstrapper>(),
                factory.Object, Mock.Of<IHostServices>(), Mock.Of<IRendererBehavior>(), false);
            return Assert.IsType<UserActionViewModel>(new UserActionBootstrapper(logger, ActionStack.NoScan(),
                new Velledex.DeviceScreens.Common.Events.EventAggregator()).Bootstrap(services));
        }

        private static void Until(Func<bool> condition, Func<string> what)
        {
            var deadline = DateTime.UtcNow + Wait;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, what());
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void UserAction_TheDevicesMethodPromptsTakesTheAnswersAndCompletes()
        {
            var dialog = Dialog();

            dialog.InvokeActionCommand.Execute(null);
            // the acknowledgement step: its prompt holds the device's message, read from the device
            Until(() => dialog.Prompt?.StartsWith("The device's message is: ") == true, () => "no acknowledgement prompt: " + dialog.Prompt + " / " + dialog.State);
            Assert.Null(dialog.ResponseObject);
            var acknowledgement = dialog.Prompt;

            dialog.InvokeActionCommand.Execute(null);
            // the input step: the method's message parameter becomes its parameter view model
            Assert.True(_parameters.TryTake(out var parameter, Wait), "no input request: " + dialog.Prompt + " / " + dialog.State);
            // (the method's own copy of the device's message, shown in the acknowledgement's prompt)
            var message = parameter.GetValue(0);
            Assert.True(message.Status.IsSuccessful, "the message parameter: " + message.Status.StatusData);
            Assert.StartsWith("The device's message is: " + ((string)Assert.IsType<Value>(message.Data).Data).TrimEnd(), acknowledgement);
            Until(() => dialog.Prompt == "Enter the new message", () => "no input prompt: " + dialog.Prompt);
            Assert.Same(_parameterViewModel, dialog.ResponseObject);

            dialog.InvokeActionCommand.Execute(null);
            // the device answers command 17 and the method ends
            Until(() => dialog.State == ActionStateEnum.Completed, () => "the method did not complete: " + dialog.State + " / " + dialog.Prompt);
            Assert.Null(dialog.ResponseObject);
        }
    }
}

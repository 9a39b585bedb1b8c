/*
 * Checks that two host-services classes still finish their asynchronous calls when telling the
 * host fails, because the messenger throws on every Send. Each Begin call must return an
 * IAsyncResult whose wait handle is signalled within 30 seconds. Its End call then reports Error
 * for an invoked action and Unknown for a write-as-one window.
 */
using System;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.HostServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class HostServicesTests
    {
        [Fact]
        public void AnActionTheHostCannotBeToldOfStillEndsWithAnError()
        {
            var messenger = new Mock<IDeviceMessenger>();
            // Any Send to any member, type or payload throws, so every attempt to tell the host
            // fails.
            messenger.Setup(m => m.Send(It.IsAny<MessengerName>(), It.IsAny<MessageType>(), It.IsAny<object>())).Throws(new InvalidOperationException("no host window"));
            var services = new CriticalParamatersHostServices(new ListLogger(), messenger.Object, null, null);
            var specifier = new ClientInvokeActionSpecifier("Loop test", new IActionBase[0], Mock.Of<IActionStateNotification>(), Mock.Of<IRendererBehavior>());

            var result = services.BeginInvokeActions(specifier, _ => { }, null);

            // The wait is bounded, so a call that never completes fails the test instead of
            // hanging the run.
            Assert.True(result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)), "the action never ended");
            Assert.Equal(StatusType.Error, services.EndInvokeActions(result).StatusType);
        }

        [Fact]
        public void AWriteAsOneWindowTheHostCannotBeToldOfStillEnds()
        {
            var messenger = new Mock<IDeviceMessenger>();
            messenger.Setup(m => m.Send(It.IsAny<MessengerName>(), It.IsAny<MessageType>(), It.IsAny<object>())).Throws(new InvalidOperationException("no host window"));
            // Every dependency other than the messenger is null or a bare mock.
            var services = new ActionHostServices(new ListLogger(), Mock.Of<IDeviceScreenErrorHandler>(), messenger.Object, Mock.Of<IRendererBootstrapper>(), null, null, Mock.Of<IHostServicesCallback>());

            var result = services.BeginInvokeWriteAsOneWindow(Mock.Of<IWriteAsOneSpecifier>(), _ => { }, null);

            Assert.True(result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)), "the write as one window never ended");
            // The write-as-one window ends with status Unknown, unlike the action above, which
            // ends with Error.
            Assert.Equal(StatusType.Unknown, services.EndInvokeWriteAsOneWindow(result).StatusType);
        }
    }
}

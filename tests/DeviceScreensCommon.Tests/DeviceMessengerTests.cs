/*
 * Exercises DeviceMessenger's routing by member name. Register hands each member the messenger,
 * and Send delivers only to the member registered under the named kind. Unregister, a name nobody
 * holds, and Dispose each leave members with no messages or no messenger. Each Send returns a
 * task, and the tests wait on it before asserting.
 */
using System.Linq;
using Velledex.DeviceScreens.Common;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class DeviceMessengerTests
    {
        [Fact]
        public void Send_DeliversTheMessageToTheRegisteredReceiverOnly()
        {
            var messenger = new DeviceMessenger();
            var host = new Member(MessengerName.DeviceScreenHost);
            var navigation = new Member(MessengerName.DeviceScreenNavigationViewModel);
            messenger.Register(host);
            messenger.Register(navigation);
            var message = new object();

            // The message object passes through as is; the host receives that same instance.
            messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchUipWindow, message).Wait();
            // A send without a message delivers null as the message.
            messenger.Send(MessengerName.DeviceScreenNavigationViewModel, MessageType.RefreshRenderer).Wait();

            Assert.Same(messenger, host.Messenger);
            Assert.Equal(new[] { (MessageType.LaunchUipWindow, message) }, host.Received);
            Assert.Equal(new[] { (MessageType.RefreshRenderer, (object)null) }, navigation.Received);
        }

        [Fact]
        public void Unregistered_UnknownAndSecondMembersOfANameGetNothing()
        {
            var messenger = new DeviceMessenger();
            var host = new Member(MessengerName.DeviceScreenHost);
            var secondHost = new Member(MessengerName.DeviceScreenHost);
            var handler = new Member(MessengerName.DeviceScreenErrorHandler);
            messenger.Register(host);
            messenger.Register(secondHost);
            messenger.Register(handler);
            // A second host is registered and then unregistered before sending; only the first
            // host is expected to get the message.
            messenger.Unregister(secondHost);

            messenger.Send(MessengerName.DeviceScreenHost, MessageType.HandleError, "first").Wait();
            // The handler is unregistered after the first send, so the send to its name finds no
            // member.
            messenger.Unregister(handler);
            messenger.Send(MessengerName.DeviceScreenErrorHandler, MessageType.HandleError).Wait();
            // No member was ever registered under this name; the send still completes, delivering
            // nothing.
            messenger.Send(MessengerName.CompareDeviceScreen, MessageType.HandleError).Wait();
            messenger.Dispose();

            Assert.Equal("first", host.Received.Single().Message);
            Assert.Empty(secondHost.Received);
            Assert.Empty(handler.Received);
            // Unregister clears the handler's messenger, and Dispose clears it for members still
            // registered, as the host shows.
            Assert.Null(handler.Messenger);
            Assert.Null(host.Messenger);
        }
    }
}

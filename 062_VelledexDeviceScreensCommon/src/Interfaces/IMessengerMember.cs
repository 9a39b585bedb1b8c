/*
 * Named participant that is attached to a device messenger and receives typed messages.
 */
namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IMessengerMember
    {
        MessengerName MemberName { get; }

        IDeviceMessenger Messenger { get; set; }

        void Receive(MessageType type, object message);
    }
}

using System;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface defining methods and properties for the messenger object
    /// </summary>
    public interface IDeviceMessenger : IDisposable
    {
        /// <summary>
        /// Register for notifications that come from the device messenger
        /// </summary>
        /// <param name="member">class that wants to register</param>
        void Register(IMessengerMember member);

        /// <summary>
        /// Unregister for notifications that come from the device messenger
        /// </summary>
        /// <param name="member">class that wants to unregister</param>
        void Unregister(IMessengerMember member);

        /// <summary>
        /// Send a message to the messenger
        /// </summary>
        /// <param name="recepient">Type of class that wants to receive notification</param>
        /// <param name="type">type of message</param>
        /// <param name="message">the message to send</param>
        Task Send(MessengerName recepient, MessageType type, object message = null);
    }
}

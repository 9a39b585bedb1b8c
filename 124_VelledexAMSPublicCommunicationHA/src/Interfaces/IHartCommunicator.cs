using System;
using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Constants;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces
{
    /// <summary>
    /// A channel to a HART modem: connect to its port, configure it, send frames and receive the
    /// responses and bursts.
    /// </summary>
    public interface IHartCommunicator
    {
        /// <summary>
        /// Raised with each response to this master.
        /// </summary>
        event Action<IHartMessage> OnReceiveHARTMessage;

        /// <summary>
        /// Raised with each burst frame.
        /// </summary>
        event Action<IHartMessage> OnReceiveBurstHARTMessage;

        /// <summary>
        /// Raised when the modem's port arrives or goes away.
        /// </summary>
        event Action<ComPortState> OnConnectionChange;

        void Connect(string comPortName);

        void Disconnect();

        bool IsConnected();

        void ConfigureHARTModem(IHartModemConfig configurationData);

        void SendMessage(IHartMessage message);
    }
}

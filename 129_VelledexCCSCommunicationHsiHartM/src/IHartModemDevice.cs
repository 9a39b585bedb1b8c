namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces
{
    using System;
    using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
    using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;
    using Velledex.CCS.Common.Status;

    /// <summary>
    /// This interface defines the
    /// public methods for the HART Modem Device Driver.
    /// </summary>
    public interface IHartModemDevice : IDisposable
    {
        /// <summary>
        /// HartModem device port
        /// </summary>
        String PortName { get; }

        /// <summary>
        /// Connection status of the Hart modem device
        /// </summary>
        bool IsDeviceConnected { get; }

        /// <summary>
        /// Event generated when a burst message is received
        /// </summary>
        event Action<IHartMessage> OnBurstMessageReceived;

        /// <summary>
        /// Method to intialize the modem with specific com port and its configuration parameters
        /// Note: The entity that comprises this class will know the available ports 
        /// to connect to and will have done the enumeration and appropriate checks
        /// before calling this method
        /// </summary>
        void Initialize(String targetComPortName, IHartModemDeviceConfiguration configuration);

        /// <summary>
        /// Begin send commond to the device
        /// </summary>
        /// <param name="sendCommandSpecifier"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns>
        /// Unique tag associated with the command
        /// </returns>
        IAsyncResult BeginSendCommand(SendCommandSpecifier sendCommandSpecifier, AsyncCallback callback, object state);

        /// <summary>
        /// End commond
        /// </summary>
        /// <returns>Status returned</returns>
        Status EndSendCommand(IAsyncResult ar);

        /// <summary>
        /// Method to close the modem
        /// </summary>
		void Close();
    }
}

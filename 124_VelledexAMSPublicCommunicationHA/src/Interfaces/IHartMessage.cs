namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces
{
    /// <summary>
    /// One HART frame with its bookkeeping, as it goes to the modem and comes back from it.
    /// </summary>
    public interface IHartMessage
    {
        /// <summary>
        /// Caller's id of a request; a response carries the id of the request it answers.
        /// </summary>
        uint Id { get; set; }

        /// <summary>
        /// Number of frame bytes to send.
        /// </summary>
        uint Size { get; set; }

        /// <summary>
        /// Result of the exchange: 0 for a frame received, negative for a failure.
        /// </summary>
        int Status { get; }

        /// <summary>
        /// Kind of frame: 6 for a response to this master, 1 for a burst.
        /// </summary>
        uint Type { get; }

        /// <summary>
        /// Gives a copy of the frame bytes.
        /// </summary>
        void GetData(out byte[] data);

        /// <summary>
        /// Stores a copy of the frame bytes.
        /// </summary>
        void SetData(byte[] data);
    }
}

using System;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces
{
    /// <summary>
    /// Defines common properties for a Hart message
    /// </summary>
    public interface IHartMessage
    {
        /// <summary>
        /// ID of the message
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Number of bytes 
        /// </summary>
        uint Size { get; }

        /// <summary>
        /// Data
        /// </summary>
        byte[] Data { get; }
    }
}

using System;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Abstraction of a Request on Bus to a Target
    /// </summary>
    public abstract class RequestBase
    {       
        /// <summary>
        /// Gets or sets the timeoutMs for a specific request
        /// </summary>
        public uint TimeoutMs { get; set; }

        /// <summary>
        /// Gets the data to send to the target
        /// </summary>
        public byte[] RequestData { get; protected set; }

        /// <summary>
        /// Gets the priority of the request
        /// </summary>
        public uint Priority { get; protected set; }
        
        /// <summary>
        /// Method to get the full RequestBase
        /// </summary>
        /// <returns>return the RequestData as a hexadecimal string format</returns>
        public string ToFullString()
        {
            // A null payload yields "[0x]" without the "Send" prefix, while an empty array yields
            // "Send [0x]".
            if (null != RequestData)
            {
                // BitConverter joins bytes with dashes; removing them gives one hex run, e.g.
                // {0x0A, 0xFF} becomes "Send [0x0AFF]".
                return string.Format("Send [0x{0}]", BitConverter.ToString(RequestData).Replace("-", string.Empty));
            }
            return "[0x]";
        }
    }
}

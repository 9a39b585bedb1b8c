using System;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Response payload for a Profibus PA request. The payload bytes are handled by ResponseBase;
    /// this type only adds the device's status and response code.
    /// </summary>
    public class ProfibusPaResponseData : ResponseBase
    {
        /// <summary>
        /// Gets or sets status from the device obtained while sending response. 
        /// </summary>
        public Int32 Status { get; set; }

        /// <summary>
        /// Gets or sets ResponseCode from the device obtained while sending response. 
        /// </summary>
        public uint ResponseCode { get; set; }

        /// <summary>
        /// Constructor of ProfibusPaResponseData
        /// </summary>
        public ProfibusPaResponseData() : base()
        {

        }

        /// <summary>
        /// Constructor of ProfibusPaResponseData
        /// </summary>
        /// <param name="status">Add status</param>
        /// <param name="responseCode">Add ResponseCode</param>
        /// <param name="responsedata">Add response data</param>
        public ProfibusPaResponseData(Int32 status, uint responseCode, byte[] responsedata) : base(responsedata)
        {
            // Both values are stored exactly as the device reported them, with no range check or
            // mapping.
            Status = status;
            ResponseCode = responseCode;
        }
    }
}

using System;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Response payload for a Profinet request, mirroring ProfibusPaResponseData: status and
    /// response code on top of the ResponseBase payload.
    /// </summary>
    public class ProfinetResponseData : ResponseBase
    {
        /// <summary>
        /// Gets or sets status  for Response obtained from device.
        /// </summary>
        public Int32 Status { get; set; }

        /// <summary>
        /// Gets or sets ResponseCode for Response obtained from device.
        /// </summary>
        public UInt32 ResponseCode { get; set; }

        /// <summary>
        /// Profinet response data constructor
        /// </summary>
        public ProfinetResponseData() : base()
        {

        }

        /// <summary>
        /// Constructor of ProfinetResponseData
        /// </summary>
        /// <param name="status">Add status</param>
        /// <param name="responseCode">Add ResponseCode</param>
        /// <param name="responsedata">Add response data</param>
        public ProfinetResponseData(Int32 status, UInt32 responseCode, byte[] responsedata) : base(responsedata)
        {
            // Status is signed and ResponseCode is unsigned; both are kept as received, with no
            // conversion between them.
            Status = status;
            ResponseCode = responseCode;
        }
    }
}

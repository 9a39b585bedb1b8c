/*
 * Event data pairing a byte identifier with a 64-bit status, both set once by the constructor.
 */
using System;

namespace Velledex.CdbServices.SerialCommInterfaces
{
    public class MsgRspNegArgs : EventArgs
    {
        /// <summary>
        /// Same type as XmitReq's ucUniqueId and CUniqueId.Generate's result.
        /// </summary>
        public byte UniqueId { get; private set; }
        public ulong Status { get; private set; }

        public MsgRspNegArgs(byte aUniqueId, ulong aStatus)
        {
            UniqueId = aUniqueId;
            Status = aStatus;
        }
    }
}

/*
 * Event data holding two unmanaged pointers and a 16-bit length, set once by the constructor and
 * shaped like MsgRcvIndArgs.
 */
using System;

namespace Velledex.CdbServices.SerialCommInterfaces
{
    public class MsgRspPosArgs : EventArgs 
    {
        public IntPtr PData { get; private set; }
        public IntPtr PUserId { get; private set; }
        /// <summary>
        /// ushort limits the length to 65535, the same range as XmitReq's usLength.
        /// </summary>
        public ushort DataLen { get; private set; }

        public MsgRspPosArgs(IntPtr aPData, IntPtr aPUserId, ushort aDataLen)
        {
            PData = aPData;
            PUserId = aPUserId;
            DataLen = aDataLen;
        }
    }
}

/*
 * Event data holding two unmanaged pointers and a 16-bit length, all set once by the constructor.
 */
using System;

namespace Velledex.CdbServices.SerialCommInterfaces
{
    public class MsgRcvIndArgs : EventArgs 
    {
        public IntPtr PData { get; private set; }
        public IntPtr PUserId { get; private set; }
        /// <summary>
        /// ushort limits the length to 65535, the same range as XmitReq's usLength.
        /// </summary>
        public ushort DataLen { get; private set; }

        public MsgRcvIndArgs(IntPtr aPData, IntPtr aPUserId, ushort aDataLen)
        {
            PData = aPData;
            PUserId = aPUserId;
            DataLen = aDataLen;
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// A block's static revision changed: the block number and the device id (ASCII, zero
    /// terminated) copied out of the stack's buffer at once.
    /// </summary>
    public class EventNewBlockStaticRevSpecifier : EventArgs
    {
        public EventNewBlockStaticRevSpecifier(byte blockNumber, IntPtr pDeviceId)
        {
            BlockNumber = blockNumber;
            StrDeviceId = pDeviceId == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(pDeviceId);
        }

        public byte BlockNumber { get; }

        public string StrDeviceId { get; }
    }
}

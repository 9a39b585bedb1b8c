using System;
using System.Runtime.InteropServices;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// The stack finished reading a device's directory and blocks. The device id (ASCII, zero
    /// terminated) is copied out of the stack's buffer at once.
    /// </summary>
    public class EventDeviceUploadCompleteSpecifier : EventArgs
    {
        public EventDeviceUploadCompleteSpecifier(IntPtr pDeviceId)
        {
            StrDeviceId = pDeviceId == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(pDeviceId);
        }

        public string StrDeviceId { get; }
    }
}

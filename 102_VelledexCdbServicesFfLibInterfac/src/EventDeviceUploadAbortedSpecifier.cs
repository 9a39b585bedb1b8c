using System;
using System.Runtime.InteropServices;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// The stack gave up reading a device: the reason text, and the device id (ASCII, zero
    /// terminated) copied out of the stack's buffer at once.
    /// </summary>
    public class EventDeviceUploadAbortedSpecifier : EventArgs
    {
        public EventDeviceUploadAbortedSpecifier(string ffLibErrorString, IntPtr pDeviceId)
        {
            FfLibErrorString = ffLibErrorString;
            StrDeviceId = pDeviceId == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(pDeviceId);
        }

        public string FfLibErrorString { get; }

        public string StrDeviceId { get; }
    }
}

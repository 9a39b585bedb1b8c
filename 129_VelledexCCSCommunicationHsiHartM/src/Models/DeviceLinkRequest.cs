using System.Runtime.InteropServices;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Models
{
    /// <summary>
    /// Buffer of the HART kernel driver's link control: the COM port name and the serial device name
    /// the serial device map links to it, each UTF-16 with its terminator and its length in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DeviceLinkRequest
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string PortName;
        public uint PortNameLength;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DeviceName;
        public uint DeviceNameLength;
    }
}

using System.Runtime.InteropServices;

namespace Velledex.CdbServices.LibSystemMxInterfaces
{
    /// <summary>
    /// Board identity as the application uses it, converted from the EEPROM block.
    /// </summary>
    public struct I2CSystemDataEx
    {
        public ushort InitId;
        public ushort ModuleId;
        public byte HwMajorVersion;
        public byte HwMinorVersion;
        public byte HwBuildNumber;
        public string SerialNumber;
        public string ModuleSerialNumber;
        public string DateOfProduction;
    }

    /// <summary>
    /// The EEPROM block as the native library fills it: init id at 0, module id at 2 (both big-endian),
    /// hardware version at 4, serial number at 7, production date "ddMMyyyyHHmmss" at 19, module serial at 33.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct I2CSystemDataExStruct
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] InitId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ModuleId;
        public byte HwMajorVersion;
        public byte HwMinorVersion;
        public byte HwBuildNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] SerialNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] DateOfProduction;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] ModuleSerialNumber;
    }
}

/*
 * Declares the SetupAPI calls that list the present devices of an interface class, step through
 * their interfaces by index and read each interface's device path, which CreateFile can then open.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The SetupAPI functions that find the HART kernel driver by its device interface.
/// </summary>
internal static class SetupApi
{
    /// <summary>
    /// Callers set cbSize to the struct size before every call that fills the struct in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DeviceInterfaceData
    {
        public uint cbSize;
        public Guid InterfaceClassGuid;
        public uint Flags;
        public IntPtr Reserved;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DeviceInterfaceDetailData
    {
        public uint cbSize;
        /// <summary>
        /// Fixed 256-character path buffer. The cbSize of this struct must be the size of the
        /// native header, not of this marshalled struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DevicePath;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DeviceInfoData
    {
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public IntPtr Reserved;
    }

    /// <summary>
    /// Returns a device information set that must be released with SetupDiDestroyDeviceInfoList;
    /// failure is signalled by INVALID_HANDLE_VALUE, not by a zero pointer.
    /// </summary>
    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, IntPtr hwndParent, uint Flags);

    /// <summary>
    /// MemberIndex counts up from 0; the call returns false once the index passes the last
    /// interface.
    /// </summary>
    [DllImport("setupapi.dll", SetLastError = true)]
    internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, IntPtr DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref DeviceInterfaceData DeviceInterfaceData);

    [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, ref DeviceInterfaceData DeviceInterfaceData, ref DeviceInterfaceDetailData DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, out uint RequiredSize, ref DeviceInfoData DeviceInfoData);

    [DllImport("setupapi.dll", SetLastError = true)]
    internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);
}

/*
 * Declares P/Invoke bindings to the native HART driver DLL, along with the structures and
 * constants passed across that boundary. hart_open turns a device name into a short device id, and
 * that id is the handle every other import takes: configure, subscribe, register, write, read and
 * close. Each import returns an int that can be read against HartDeviceDriverApiReturnCodes.
 * Messages are passed by reference in HartMessage, so the native side can fill in the caller's
 * struct.
 */
using System;
using System.Runtime.InteropServices;

public static class HartDriverInterop
{
    /// <summary>
    /// Fixed byte count marshalled for HartMessage.Payload, so the managed array should be
    /// allocated with exactly this length, because a ByValArray of a different length fails to
    /// marshal.
    /// </summary>
    public const int MaxPayloadLength = 284;
    /// <summary>
    /// Window message number that MessagePump.WndProc matches to run its receive callback.
    /// </summary>
    public const int WmHart = 0x0400 + 3;
    public static readonly IntPtr InvalidHandleValue = new IntPtr(-3);

    /// <summary>
    /// deviceName is marshalled as an ANSI string, and on success deviceId holds the id passed to
    /// the other imports.
    /// </summary>
    [DllImport("AmsHartDriverInterface.dll", EntryPoint = "hart_open", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern int hart_open(string deviceName, out short deviceId);

    [DllImport("AmsHartDriverInterface.dll", EntryPoint = "hart_configure", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern int hart_configure(short deviceId, ref HartConfiguration config);

    [DllImport("AmsHartDriverInterface.dll", EntryPoint = "hart_subscribe", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern int hart_subscribe(short deviceId, byte bits);

    [DllImport("AmsHartDriverInterface.dll", EntryPoint = "hart_register", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern int hart_register(short deviceId, ref HartRegistration handler);

    [DllImport("AmsHartDriverInterface.dll", EntryPoint = "hart_write", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern int hart_write(short deviceId, ref HartMessage message);

    [DllImport("AmsHartDriverInterface.dll", EntryPoint = "hart_read", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern int hart_read(short deviceId, ref HartMessage message);

    [DllImport("AmsHartDriverInterface.dll", EntryPoint = "hart_close", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
    public static extern int hart_close(short deviceId);

    /// <summary>
    /// Int results of the hart_* imports map onto these values, where zero is success and every
    /// listed failure code is negative.
    /// </summary>
    public enum HartDeviceDriverApiReturnCodes : int
    {
        HdrvSuccess = 0,
        HdrvFailure = -1,
        HdrvInvalidName = -2,
        HdrvInvalidHandle = -3,
        HdrvInvalidParam = -4,
        HdrvFull = -5,
        HdrvEmpty = -6,
        HdrvAlreadyOpen = -7,
        HdrvNoApi = -8,
        HdrvNoMemory = -9
    }

    public struct HartConfiguration
    {
        public ushort ProtocolId;
        public ushort DeviceType;
        public ushort ManufacturerId;
        public ushort DeviceId;
    };

    public struct HartRegistration
    {
        public IntPtr ChannelHandle;
        public uint Address;
        public uint Mask;
        public uint Options;
    };

    /// <summary>
    /// Default sequential layout marshals Payload first and then the four shorts in declared order,
    /// so this field order has to match the native struct.
    /// </summary>
    public struct HartMessage
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxPayloadLength)]
        public byte[] Payload;

        public short Length;
        public short Status;
        public short Command;
        public short ErrorCode;
    };

    public enum HartFrameSizes : uint
    {
        Size384 = 384u,
        Size192 = 192u,
        Size96 = 96u,
        Size48 = 48u,
        Size24 = 24u,
        Size12 = 12u,
        Size6 = 6u,
        Size3 = 3u
    }

    public enum HartToggle : uint
    {
        /// <summary>
        /// Sets only bit 7: 0x01 shifted left by 7 is 0x80, or 128.
        /// </summary>
        Enabled = 0x01u << 7,
        Disabled = 0x00u
    }

    /// <summary>
    /// Each value is a single bit, so options combine with OR, for example Option1 | Option4 gives
    /// 5.
    /// </summary>
    [Flags]
    public enum HartOptions : uint
    {
        Option1 = 0x1u,
        Option2 = 0x2u,
        Option4 = 0x4u,
        Option8 = 0x8u,
        Option16 = 0x10u
    }

    public enum HartStatusCodes : int
    {
        Code0 = 0,
        CodeMinus1 = -1,
        CodeMinus2 = -2,
        CodeMinus3 = -3,
        CodeMinus4 = -4
    }
}

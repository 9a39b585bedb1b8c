using System.Runtime.InteropServices;

namespace Velledex.AMS.Public.Communication.HARTModemDriver.Library
{
    /// <summary>
    /// The modem settings ApplyConfiguration hands to AmsHartModem.Configure.
    /// </summary>
    internal struct CONFIG_DATA
    {
        public ushort baud_rate;
        public ushort master_type;
        public ushort num_retries;
        public ushort num_preambles;
    }

    /// <summary>
    /// Buffer of the driver's get/set protocol controls: one byte each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct HARTPROTOCOL_DATA
    {
        [MarshalAs(UnmanagedType.U1)]
        public char MasterType;
        [MarshalAs(UnmanagedType.U1)]
        public char Mode;
        [MarshalAs(UnmanagedType.U1)]
        public char Retries;
    }

    /// <summary>
    /// Buffer of the driver's get/set read mask controls: 1 selects burst frames, 2 responses to
    /// this master.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct HART_RECEIVE_MASK
    {
        public byte RcvMask;
    }

    /// <summary>
    /// Buffer of the driver's link control: the COM port name and the serial device name the
    /// serial device map links to it, each UTF-16 with its terminator and its length in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct HART_MODEM_INIT_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szComPortName;
        public uint szComPortNameLen;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string szPortDeviceLinkName;
        public uint szPortDeviceLinkNameLen;
    }
}

using System.Runtime.InteropServices;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// The wrapper equivalent of DEVICE_HEADER_T.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct WrapperHeaderInfo
    {
        /// <summary>
        /// The wrapper equivalent of manufacturer ID (ID assigned by FF).
        /// </summary>
        public uint MfrId;

        /// <summary>
        /// The wrapper equivalent of devide type.
        /// </summary>
        public ushort DeviceType;

        /// <summary>
        /// The wrapper equivalent of device revision.
        /// </summary>
        public byte DeviceRev;

        /// <summary>
        /// The equivalent of Device Description revision.
        /// </summary>
        public byte DdRev;

        /// <summary>
        /// The wrapper major revision.
        /// </summary>
        public byte MajorRev;

        /// <summary>
        /// The wrapper minor revision.
        /// </summary>
        public byte MinorRev;

        /// <summary>
        /// The wrapper equivalent for EddProfile.
        /// </summary>
        public WrapperEddProfile EddProfile;

        /// <summary>
        /// The wrapper equivalent of tool version number.
        /// </summary>
        public byte ToolRelease;

        /// <summary>
        /// The optimized column width for menu/tables.
        /// </summary>
        public WrapperLayoutType Layout;

        /// <summary>
        /// The wrapper manufacturer extension string.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string ManufacturerExt;

        /// <summary>
        /// The wrapper device type extension string.
        /// </summary>
        [MarshalAs(UnmanagedType.BStr)]
        public string DeviceTypeExt;
    }
}

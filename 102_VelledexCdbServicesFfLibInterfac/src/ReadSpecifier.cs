namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Read of one object dictionary entry (index, subindex) in a VFD of a device.
    /// </summary>
    public class ReadSpecifier : DeviceSpecifierBase
    {
        public ReadSpecifier(string deviceId, ushort odIndex, byte subIndex, VfdEnum vfd) : base(deviceId)
        {
            OdIndex = odIndex;
            SubIndex = subIndex;
            Vfd = vfd;
        }

        public ushort OdIndex { get; }

        public byte SubIndex { get; }

        public VfdEnum Vfd { get; }
    }
}

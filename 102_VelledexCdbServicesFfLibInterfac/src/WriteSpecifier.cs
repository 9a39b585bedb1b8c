namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Write of raw bytes to one object dictionary entry (index, subindex) in a VFD of a device.
    /// </summary>
    public class WriteSpecifier : DeviceSpecifierBase
    {
        public WriteSpecifier(string deviceId, ushort odIndex, byte subIndex, byte[] requestData, VfdEnum vfd) : base(deviceId)
        {
            OdIndex = odIndex;
            SubIndex = subIndex;
            RequestData = requestData;
            Vfd = vfd;
        }

        public ushort OdIndex { get; }

        public byte SubIndex { get; }

        public byte[] RequestData { get; }

        public VfdEnum Vfd { get; }
    }
}

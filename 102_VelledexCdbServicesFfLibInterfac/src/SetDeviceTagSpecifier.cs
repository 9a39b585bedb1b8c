namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Gives the device (found by PD tag and device id at its current address) a new PD tag.
    /// </summary>
    public class SetDeviceTagSpecifier : DeviceSpecifierBase
    {
        public SetDeviceTagSpecifier(string newDeviceTag, byte currentNodeAddress, string pdTag, string deviceId,
            bool overrideCurrentSmOperation) : base(deviceId)
        {
            NewDeviceTag = newDeviceTag;
            CurrentNodeAddress = currentNodeAddress;
            PdTag = pdTag;
            ByteArrayPdTag = ToByteArray(pdTag, DeviceIdBytes);
            OverrideCurrentSmOperation = (byte) (overrideCurrentSmOperation ? 1 : 0);
        }

        public string NewDeviceTag { get; }

        public byte CurrentNodeAddress { get; }

        public string PdTag { get; }

        public byte[] ByteArrayPdTag { get; }

        public byte OverrideCurrentSmOperation { get; }
    }
}

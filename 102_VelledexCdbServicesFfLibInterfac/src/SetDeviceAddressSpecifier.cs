namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Moves the device (found by PD tag and device id at its current address) to a new node address.
    /// </summary>
    public class SetDeviceAddressSpecifier : DeviceSpecifierBase
    {
        public SetDeviceAddressSpecifier(byte newNodeAddress, byte currentNodeAddress, string pdTag, string deviceId,
            bool overrideCurrentSmOperation) : base(deviceId)
        {
            NewNodeAddress = newNodeAddress;
            CurrentNodeAddress = currentNodeAddress;
            PdTag = pdTag;
            ByteArrayPdTag = ToByteArray(pdTag, DeviceIdBytes);
            OverrideCurrentSmOperation = (byte) (overrideCurrentSmOperation ? 1 : 0);
        }

        public byte NewNodeAddress { get; }

        public byte CurrentNodeAddress { get; }

        public string PdTag { get; }

        public byte[] ByteArrayPdTag { get; }

        public byte OverrideCurrentSmOperation { get; }
    }
}

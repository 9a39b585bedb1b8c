namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// One node on the segment: its node address, PD tag and device id, as the stack reports them.
    /// </summary>
    public class LiveListEntry
    {
        public LiveListEntry(byte nodeAddress, byte[] byteArrayTag, byte[] byteArrayDeviceId)
        {
            NodeAddress = nodeAddress;
            ByteArrayTag = byteArrayTag;
            ByteArrayDeviceId = byteArrayDeviceId;
            Tag = DeviceSpecifierBase.FromByteArray(byteArrayTag);
            DeviceId = DeviceSpecifierBase.FromByteArray(byteArrayDeviceId);
        }

        public byte NodeAddress { get; }

        public string Tag { get; }

        public string DeviceId { get; }

        public byte[] ByteArrayTag { get; }

        public byte[] ByteArrayDeviceId { get; }
    }
}

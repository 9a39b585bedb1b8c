namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// The handheld's own live list entry and the node address of the last LAS that was the host.
    /// </summary>
    public class HostInfoResults : FfLibResultBase
    {
        public HostInfoResults(byte lasNodeAddress, byte nodeAddress, byte[] byteArrayTag, byte[] byteArrayDeviceId,
            FflibErrorCodes ffLibStatus, string ffLibStatusString)
            : base(ffLibStatus, ffLibStatusString)
        {
            LasNodeAddress = lasNodeAddress;
            HostLiveListEntry = new LiveListEntry(nodeAddress, byteArrayTag, byteArrayDeviceId);
        }

        public byte LasNodeAddress { get; }

        public LiveListEntry HostLiveListEntry { get; }
    }
}

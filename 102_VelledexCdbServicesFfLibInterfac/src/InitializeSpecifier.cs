namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// The handheld's own identity on the segment: node address, PD tag and device id.
    /// </summary>
    public class InitializeSpecifier
    {
        public InitializeSpecifier(byte nodeAddress, string hostTag, string hostDevId)
        {
            NodeAddress = nodeAddress;
            HostTag = hostTag;
            HostDevId = hostDevId;
        }

        public byte NodeAddress { get; }

        public string HostTag { get; }

        public string HostDevId { get; }
    }
}

using System;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// A node became the link active scheduler; IsHost when that node is the handheld.
    /// </summary>
    public class EventNewLasSpecifier : EventArgs
    {
        public EventNewLasSpecifier(byte nodeAddress, bool isHost)
        {
            NodeAddress = nodeAddress;
            IsHost = isHost;
        }

        public byte NodeAddress { get; }

        public bool IsHost { get; }
    }
}

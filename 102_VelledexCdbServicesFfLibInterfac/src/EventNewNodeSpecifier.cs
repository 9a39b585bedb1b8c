/*
 * Event data naming a node by its one-byte address and the FfNodeEvents value that occurred for
 * it.
 */
using System;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class EventNewNodeSpecifier : EventArgs
    {
        public EventNewNodeSpecifier(byte nodeAddress, FfNodeEvents nodeEvent)
        {
            NodeAddress = nodeAddress;
            NodeEvent = nodeEvent;
        }

        public byte NodeAddress { get; }

        public FfNodeEvents NodeEvent { get; }
    }
}

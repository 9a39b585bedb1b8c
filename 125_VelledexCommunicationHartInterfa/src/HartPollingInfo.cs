/*
 * Event arguments that report which polling address a running scan has reached, raised through the
 * polling service's CurrentPollingInfo event.
 */
using System;

namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public class HartPollingInfo : EventArgs
    {
        public uint CurrentPollingAddress { get; private set; }

        public HartPollingInfo(uint currentPollingAddress)
        {
            CurrentPollingAddress = currentPollingAddress;
        }
    }
}

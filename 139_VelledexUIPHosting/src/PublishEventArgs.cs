/*
 * Event arguments that carry only the MonitoredItemId of a published item, set once when
 * constructed.
 */
using Velledex.CCS.UipHosting.Interfaces;
using Fdi.DeviceAccess;

namespace Velledex.UIPHosting
{
    public class PublishEventArgs : System.EventArgs
    {
        public MonitoredItemId MonitoredItemId { get; private set; }

        public PublishEventArgs(MonitoredItemId monitoredItemId)
        {
            this.MonitoredItemId = monitoredItemId;
        }
    }
}

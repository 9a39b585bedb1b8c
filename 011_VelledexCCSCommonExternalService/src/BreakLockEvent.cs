using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.Notification.Interfaces
{
    /// <summary>
    /// Reports that the communication lock on a device was broken.
    /// </summary>
    public class BreakLockEvent : NotificationEvent
    {
        public SystemId SystemId { get; private set; }

        public BreakLockEvent(SystemId systemId, CallContext context)
            : base(context)
        {
            SystemId = systemId;
        }
    }
}

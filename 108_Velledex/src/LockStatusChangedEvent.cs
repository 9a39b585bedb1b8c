using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

/// <summary>
/// Reported when a device's lock was taken, released or broken.
/// </summary>
public class LockStatusChangedEvent : NotificationEvent
{
    public LockStatusChangedEvent(SystemId systemId, LockStatus lockStatus, CallContext context)
        : base(context)
    {
        SystemId = systemId;
        LockStatus = lockStatus;
    }

    /// <summary>The device whose lock changed.</summary>
    public SystemId SystemId { get; private set; }

    /// <summary>The lock status after the change.</summary>
    public LockStatus LockStatus { get; private set; }
}

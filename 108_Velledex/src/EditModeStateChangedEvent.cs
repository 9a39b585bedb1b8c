using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

/// <summary>
/// Reported when a device's edit mode moved from one state to another.
/// </summary>
public class EditModeStateChangedEvent : NotificationEvent
{
    public EditModeStateChangedEvent(SystemId systemId, EditModeState previousState, EditModeState newState, string reason, CallContext context)
        : base(context)
    {
        SystemId = systemId;
        PreviousState = previousState;
        NewState = newState;
        Reason = reason;
    }

    /// <summary>The device whose edit mode changed.</summary>
    public SystemId SystemId { get; private set; }

    /// <summary>The edit mode before the change.</summary>
    public EditModeState PreviousState { get; private set; }

    /// <summary>The edit mode after the change.</summary>
    public EditModeState NewState { get; private set; }

    /// <summary>The reason given for the change (an abort's reason; empty otherwise).</summary>
    public string Reason { get; private set; }
}

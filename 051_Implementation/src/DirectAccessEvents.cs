using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

/// <summary>
/// Reports that a device entered direct access.
/// </summary>
public class EnterDirectAccessEvent : NotificationEvent
{
    public EnterDirectAccessEvent(SystemId systemId, CallContext context)
        : base(context)
    {
        SystemId = systemId;
    }

    public SystemId SystemId { get; private set; }
}

/// <summary>
/// Reports that a device left direct access, and whether its parameter cache was invalidated.
/// </summary>
public class ExitDirectAccessEvent : NotificationEvent
{
    public ExitDirectAccessEvent(SystemId systemId, bool cacheInvalidated, CallContext context)
        : base(context)
    {
        SystemId = systemId;
        CacheInvalidated = cacheInvalidated;
    }

    public SystemId SystemId { get; private set; }

    public bool CacheInvalidated { get; private set; }
}

/// <summary>
/// Reports that an action started cancelling, waits on a delay or waits for local input.
/// </summary>
public class ActionStateChangedEvent : NotificationEvent
{
    public ActionStateChangedEvent(string actionId, ActionStateEnum actionState, ActionTypeEnum actionType, CallContext context)
        : base(context)
    {
        ActionId = actionId;
        ActionState = actionState;
        ActionType = actionType;
    }

    public string ActionId { get; private set; }

    public ActionStateEnum ActionState { get; private set; }

    public ActionTypeEnum ActionType { get; private set; }
}

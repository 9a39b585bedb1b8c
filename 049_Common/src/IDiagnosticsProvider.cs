using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

/// <summary>
/// This class defines the Server restart progress data.
/// </summary>
public class ActionStatusPair
{
    // Properties

    public ActionId GetActionId()
    {
        return actionId;
    }

    /// <summary>
    /// Plain setter with no checks; null is stored as given.
    /// </summary>
    public void SetActionId(ActionId value)
    {
        actionId = value;
    }

    public Status GetStatus()
    {
        return status;
    }

    /// <summary>
    /// The status replaces any earlier one; nothing is merged.
    /// </summary>
    public void SetStatus(Status value)
    {
        status = value;
    }

    // Fields

    private ActionId actionId;

    private Status status;
}

/// <summary>
/// This class defines the Server restart complete data.
/// </summary>
public class ActionStatusRecord
{
    // Properties

    public ActionId GetActionId()
    {
        return actionId;
    }

    public void SetActionId(ActionId value)
    {
        actionId = value;
    }

    public Status GetStatus()
    {
        return status;
    }

    public void SetStatus(Status value)
    {
        status = value;
    }

    // Fields

    private ActionId actionId;

    private Status status;
}

/// <summary>
/// This class defines the Server restart requested data.
/// </summary>
public class StatusSubscription
{
    // Properties

    public Status GetStatus()
    {
        return status;
    }

    public void SetStatus(Status value)
    {
        status = value;
    }

    public SubscriptionId GetSubscriptionId()
    {
        return subscriptionId;
    }

    /// <summary>
    /// Pairs one status with the subscription that should receive it.
    /// </summary>
    public void SetSubscriptionId(SubscriptionId value)
    {
        subscriptionId = value;
    }

    // Fields

    private Status status;

    private SubscriptionId subscriptionId;
}

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;

/// <summary>
/// What an action node's invoke gave: the running action's id (null when it did not start) and the status.
/// </summary>
public class InvokeActionResponse
{
    private ActionId runningAction;
    private Status returnValue;

    /// <summary>
    /// The id of the action started, null when it did not start.
    /// </summary>
    public ActionId GetRunningAction()
    {
        return runningAction;
    }

    public void SetRunningAction(ActionId value)
    {
        runningAction = value;
    }

    /// <summary>
    /// The status of the invoke.
    /// </summary>
    public Status GetReturnValue()
    {
        return returnValue;
    }

    public void SetReturnValue(Status value)
    {
        returnValue = value;
    }
}

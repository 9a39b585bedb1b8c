using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation.Actions;

/// <summary>
/// A node of the address space that runs an action (a device method or an unsolicited UI action)
/// in the configuration of its workspace.
/// </summary>
public interface ActionNode : INode
{
    /// <summary>
    /// The workspace the action runs in.
    /// </summary>
    WorkspaceHandle WorkspaceHandle { get; }

    /// <summary>
    /// Raised when the action has ended.
    /// </summary>
    event EventHandler Completed;

    ActionTypeEnum GetActionType();

    ActionId GetActionId();

    /// <summary>
    /// Tells the node that its action has ended.
    /// </summary>
    void OnCompletion(CallContext context);

    /// <summary>
    /// Starts the action in the configuration; its prompts come back through the request's callback.
    /// </summary>
    IAsyncResult BeginConfigureAction(ActionConfigureRequest request, AsyncCallback callback, object state);

    ConfigureResult EndConfigureAction(IAsyncResult asyncResult);

    /// <summary>
    /// Aborts the running action with the given id.
    /// </summary>
    IAsyncResult BeginAbortAction(ActionId actionId, CallContext context, AsyncCallback callback, object state);

    ActionCallResult EndAbortAction(IAsyncResult asyncResult);
}

/// <summary>
/// What an action node needs to start its action: the callback that receives the action's
/// requests, the state given back with them and the caller's context.
/// </summary>
public class ActionConfigureRequest
{
    public object ClientState { get; set; }

    public IActionConfigureCallback Callback { get; set; }

    public CallContext Context { get; set; }
}

/// <summary>
/// The outcome of starting an action: its status and the state the action is in.
/// </summary>
public class ConfigureResult
{
    public ConfigureResult(Status status, RunningActionState runningState)
    {
        Status = status;
        RunningState = runningState;
    }

    public Status Status { get; private set; }

    public RunningActionState RunningState { get; private set; }
}

/// <summary>
/// The outcome of an abort sent to an action node.
/// </summary>
public class ActionCallResult
{
    public ActionCallResult(Status status)
    {
        Status = status;
    }

    public Status Status { get; private set; }
}

/// <summary>
/// The entry the unsolicited UI action manager stores for an action raised by the device: the
/// reference providers of the device view turn it into an action node named after the action id.
/// </summary>
public class ActionNodeDescriptor : NamedItem
{
    public ActionNodeDescriptor(string actionId, ActionTypeEnum actionType) : base(actionId)
    {
        ActionType = actionType;
    }

    public ActionTypeEnum ActionType { get; private set; }
}

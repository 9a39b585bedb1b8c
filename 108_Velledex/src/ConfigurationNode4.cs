using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;

/// <summary>
/// A node bound to a device action (a method): it starts the action in its configuration and cancels a
/// running one.
/// </summary>
public interface ConfigurationNode4
{
    /// <summary>
    /// Starts the node's action; the request gives the callback that receives the action's requests.
    /// </summary>
    IAsyncResult BeginInvokeAction(ActionConfigureRequest request, AsyncCallback callback, object state);

    /// <summary>
    /// The running action's id (null when the action did not start) and the start's status.
    /// </summary>
    InvokeActionResponse EndInvokeAction(IAsyncResult asyncResult);

    /// <summary>
    /// Cancels the running action of that id.
    /// </summary>
    IAsyncResult BeginCancelAction(ActionId runningActionId, CallContext context, AsyncCallback callback, object state);

    /// <summary>
    /// The cancel's status.
    /// </summary>
    CancelActionResponse EndCancelAction(IAsyncResult asyncResult);
}

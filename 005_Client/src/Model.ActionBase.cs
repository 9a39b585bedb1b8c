/*
 * Invokes and aborts actions on a node by building a request specifier with a fresh call context,
 * handing it to the activity manager and turning the returned status into a SingleResult. Both
 * methods call Begin and then End on the same async result straight away, so each reads the
 * manager's outcome before returning. A failed status is kept in the result along with a
 * client-side error code.
 */
using System;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class ActionNodeBase : BaseNode, IActionBase
{
    /// <summary>
    /// Set once in the constructor and never null afterwards; each invoke uses it to create a new
    /// callback bound to this node's model context and id.
    /// </summary>
    private readonly IActionRequestCallbackFactory actionRequestCallbackFactory;

    public ActionNodeBase(NodeId nodeId, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IModelContext modelContext, IActionRequestCallbackFactory actionRequestCallbackFactory, ILogger logger, SystemId sid) : base(nodeId, activityManager, subscriptionActivityManager, logger, modelContext, sid)
    {
        if (actionRequestCallbackFactory == null)
        {
            throw new ArgumentNullException(nameof(actionRequestCallbackFactory), $"{nameof(actionRequestCallbackFactory)} cannot be null");
        }
        this.actionRequestCallbackFactory = actionRequestCallbackFactory;
    }

    public SingleResult<ActionId> InvokeAction(Velledex.CCS.Client.Interfaces.IActionRequestCallback actionRequestCallback, object hostState)
    {
        SingleResult<ActionId> result;
        if (actionRequestCallback != null)
        {
            // Pairs the caller's callback with its state so both travel inside the specifier as
            // one host-state object.
            Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, Object> wrappedHostState = new Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>(actionRequestCallback, hostState);
            Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback activityCallback = actionRequestCallbackFactory.CreateActionRequestCallback(ModelContext, Id);
            InvokeActionSpecifier requestSpecifier = new InvokeActionSpecifier(NodeId, "/", CreateCallContext(), Id, activityCallback, wrappedHostState);

            // The empty delegate means no completion work runs here; the outcome is read from End
            // instead.
            var invokeAsyncResult = activityManager.BeginInvokeAction(requestSpecifier, delegate(System.IAsyncResult args) { }, null);

            InvokeActionResult invokeActionResult = activityManager.EndInvokeAction(invokeAsyncResult);
            if (!invokeActionResult.Status.IsSuccessful)
            {
                // Keeps the manager's status and adds ClientStatus.ActionError so callers can tell
                // an invoke failure apart.
                result = new SingleResult<ActionId>(invokeActionResult.Status, ClientStatus.ActionError);
            }
            else
            {
                result = new SingleResult<ActionId>(invokeActionResult.ActionId);
            }
        }
        else
        {
            // A null callback is rejected before any specifier is built, so no request reaches the
            // manager.
            throw new ArgumentNullException(nameof(actionRequestCallback), "IActionRequestCallback cannot be null");
        }
        return result;
    }


    /// <summary>
    /// Unlike InvokeAction, this method does not check actionId and passes it into the specifier as
    /// given.
    /// </summary>
    public SingleResult<string> AbortAction(ActionId actionId)
    {
        SingleResult<string> result;
        AbortActionSpecifier requestSpecifier = new AbortActionSpecifier(actionId, CreateCallContext(), Id);

        var asyncResult = activityManager.BeginAbortAction(requestSpecifier, delegate (IAsyncResult asyncResultArg) {}, null);
        AbortActionResult abortActionResult = activityManager.EndAbortAction(asyncResult);
        if (!abortActionResult.Status.IsSuccessful)
        {
            result = new SingleResult<string>(abortActionResult.Status, ClientStatus.AbortActionError);
        }
        else
        {
            // On success the value is this fixed message, not data taken from the manager's
            // result.
            result = new SingleResult<string>("Abort completed successfully");
        }
        return result;
    }
}

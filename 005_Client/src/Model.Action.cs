/*
 * Exposes an action node under IAction by passing every dependency unchanged to ActionNodeBase,
 * which holds the invoke and abort logic.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

public class ActionNode : ActionNodeBase, IAction
{
    /// <summary>
    /// Adds no checks of its own; the base constructor rejects a null callback factory.
    /// </summary>
    public ActionNode(NodeId nodeId, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IModelContext modelContext, IActionRequestCallbackFactory actionRequestCallbackFactory, ILogger logger, SystemId sid) : base(nodeId, activityManager, subscriptionActivityManager, modelContext, actionRequestCallbackFactory, logger, sid)
    {
    }
}

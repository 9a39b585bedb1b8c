/*
 * Produces action objects for node ids: each call builds a new ActionNode2, combining the per-call
 * node id, model context and reader system id with the dependencies held since construction.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Builds uid actions for node ids, each sharing this factory's managers, action callback factory and
/// logger.
/// </summary>
public class UidActionFactory : IUidActionFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subscriptionActivityManager;
    private readonly IActionRequestCallbackFactory _actionRequestCallbackFactory;
    private readonly ILogger _logger;

    public UidActionFactory( IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IActionRequestCallbackFactory actionRequestCallbackFactory, ILogger logger)
    {
        _activityManager = activityManager;
        _subscriptionActivityManager = subscriptionActivityManager; 
        _actionRequestCallbackFactory = actionRequestCallbackFactory;
        _logger = logger;
    }

    /// <summary>
    /// The context and reader system id vary per call and are not stored, so one factory can serve
    /// several models and reader systems.
    /// </summary>
    public IUidAction CreateUidAction( NodeId nodeId, IModelContext context, SystemId readerSystemId )
    {
        return new ActionNode2( nodeId, _activityManager, _subscriptionActivityManager, context, _actionRequestCallbackFactory, _logger, readerSystemId );
    }
}

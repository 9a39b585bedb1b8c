/*
 * Creates write-as-one parameter models for node ids, each sharing the managers, logger and action
 * factory given at construction.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

public class WriteAsOneParameterFactory : IWriteAsOneParameterFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subscriptionActivityManager;
    private readonly ILogger _logger;
    private readonly IActionFactory _actionFactory;

    public WriteAsOneParameterFactory( IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IActionFactory actionFactory)
    {
        _activityManager = activityManager;
        _subscriptionActivityManager = subscriptionActivityManager;
        _logger = logger;
        _actionFactory = actionFactory;
    }

    public IWriteAsOneParameter CreateWriteAsOneParameter( NodeId nodeId, IModelContext context, SystemId readerSystemId )
    {
        // Passes this factory instance into each model along with the shared dependencies, so a
        // model receives the same factory that created it; the context and reader system id come
        // from the caller.
        return new WriteAsOneParameterModel( nodeId, _activityManager, _subscriptionActivityManager, context, _actionFactory, _logger, this, readerSystemId );
    }
}

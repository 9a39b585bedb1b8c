/*
 * Creates parameter objects for node ids, passing the caller's variable type, context and reader
 * system id together with the managers, logger, action factory and write-as-one parameter factory
 * fixed at construction.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

public class UidParameterFactory : IUidParameterFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subscriptionActivityManager;
    private readonly ILogger _logger;
    private readonly IActionFactory _actionFactory;
    /// <summary>
    /// Handed to every parameter created, alongside the general action factory.
    /// </summary>
    private readonly IWriteAsOneParameterFactory _writeAsOneParameterFactory;

    public UidParameterFactory( IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IActionFactory actionFactory, IWriteAsOneParameterFactory writeAsOneParameterFactory)
    {
        _activityManager = activityManager;
        _subscriptionActivityManager = subscriptionActivityManager;
        _logger = logger;
        _actionFactory = actionFactory;
        _writeAsOneParameterFactory = writeAsOneParameterFactory;
    }

    /// <summary>
    /// Every call returns a new ParameterUid; nothing is cached, so two calls with the same node id
    /// give two distinct parameter objects.
    /// </summary>
    public IUidParameter CreateUidParameter( NodeId nodeId, VariableTypeEnum nodeClass, IModelContext context, SystemId readersSystemId )
    {
        return new ParameterUid( nodeId, nodeClass, _activityManager, _subscriptionActivityManager, context, _actionFactory, _logger, _writeAsOneParameterFactory, readersSystemId );
    }
}

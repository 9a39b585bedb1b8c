using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Builds unit relations for nodes, sharing the managers, logger and relations parameter factory among every
/// relation it creates.
/// </summary>
public class UnitRelationFactory : IUnitRelationFactory
{
    private readonly IActivityManager _activityManager;
    private readonly ILogger _logger;
    private readonly ISubscriptionActivityManager _subscriptionActivityManager;
    /// <summary>
    /// Passed to each relation so it can build its relation parameters.
    /// </summary>
    private readonly IRelationsParameterFactory _relationsParameterFactory;

    /// <summary>
    /// Parameter order differs from field order; the logger comes last here.
    /// </summary>
    public UnitRelationFactory( IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IRelationsParameterFactory relationsParameterFactory, ILogger logger )
    {
        _activityManager = activityManager;
        _logger = logger;
        _subscriptionActivityManager = subscriptionActivityManager;
        _relationsParameterFactory = relationsParameterFactory;
    }

    public IUnitRelation CreateUnitRelation( Node node, IModelContext context, SystemId readerSystemId )
    {
        return new RelationModel( node, _activityManager, _subscriptionActivityManager, _relationsParameterFactory, _logger, context, readerSystemId );
    }
}

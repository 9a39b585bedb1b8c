/*
 * Builds UidNode objects either from a full node or from just its id, giving each the shared
 * managers, logger, base factory and current result converter alongside the per-call context and
 * reader system id.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

public class UidFactory : IUidProvider
{
    private readonly IActivityManager _activityManager;
    private readonly ISubscriptionActivityManager _subscriptionActivityManager;
    private readonly IBaseTFactory _baseTFactory;
    private readonly ILogger _logger;

    /// <summary>
    /// Read on every create call, so a converter assigned later affects only nodes created after
    /// the assignment.
    /// </summary>
    public IUidResultConverter ResultConverter { get; set; }

    public UidFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IBaseTFactory baseTFactory)
    {
        _activityManager = activityManager;
        _subscriptionActivityManager = subscriptionActivityManager;
        _logger = logger;
        _baseTFactory = baseTFactory;
    }

    public IUid CreateUid( Node node, IModelContext context, SystemId readerSystemId )
    {
		return new UidNode( node, _activityManager, _subscriptionActivityManager, _logger, context, _baseTFactory, ResultConverter, readerSystemId );
	}

    /// <summary>
    /// Same construction as CreateUid, but it starts from a node id instead of a node.
    /// </summary>
    public IUid CreateUidFromNodeId( NodeId nodeId, IModelContext context, SystemId readerSystemId )
    {
		return new UidNode( nodeId, _activityManager, _subscriptionActivityManager, _logger, context, _baseTFactory, ResultConverter, readerSystemId );
	}
}

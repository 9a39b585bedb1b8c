using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Adds no behaviour of its own; a menu model is presented through IUidMenu using everything
/// from UidLayoutSummary.
/// </summary>
public class MenuUid : UidLayoutSummary, IUidMenu
{
    public MenuUid(MenuT uidModel,
        IActivityManager activityManager,
        ISubscriptionActivityManager subscriptionActivityManager,
        IModelContext context,
        IBaseTFactory uidFactory,
        ILogger logger,
        IUidResultConverter converter,
        IUidContentPublishMediatorProvider publishMediatorProvider,
        SystemId systemId)
        : base(uidModel, activityManager, subscriptionActivityManager, context, uidFactory, logger, converter, publishMediatorProvider, systemId)
    {
    }
}

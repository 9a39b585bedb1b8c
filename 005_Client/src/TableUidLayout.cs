/*
 * Exposes a TableUidLayout's TableT model as an IUidTable by handing the model and every service
 * unchanged to UidLayoutSummary; the class adds no state or members of its own.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

public class TableUidLayout : UidLayoutSummary, IUidTable
{
    /// <summary>
    /// The argument order matches the base constructor, which receives every parameter as given.
    /// </summary>
    public TableUidLayout(TableT uidModel,
        IActivityManager activityManager,
        ISubscriptionActivityManager subscriptionActivityManager,
        IModelContext context,
        IBaseTFactory uidFactory,
        ILogger logger,
        IUidResultConverter converter,
        IUidContentPublishMediatorProvider publishMediatorProvider,
        SystemId systemId
        )
        :
        base(uidModel, activityManager, subscriptionActivityManager, context, uidFactory, logger, converter, publishMediatorProvider, systemId)
    {
    }
}

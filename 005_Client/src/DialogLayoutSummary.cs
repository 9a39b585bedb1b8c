/*
 * Exposes a DialogT through IUidDialog by reusing UidLayoutSummary unchanged; it adds no state or
 * members of its own.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces;

public class DialogLayoutSummary : UidLayoutSummary, IUidDialog
{
    /// <summary>
    /// All nine arguments, including clientId, go straight to the base in the same order, so any
    /// null checks or storage for them happen there.
    /// </summary>
    public DialogLayoutSummary(DialogT subUidT,
                               IActivityManager activityManager,
                               ISubscriptionActivityManager subscriptionManager, 
                               IModelContext modelContext, 
                               IBaseTFactory baseTFactory, 
                               ILogger logger, 
                               IUidResultConverter resultConverter, 
                               IUidContentPublishMediatorProvider publishMediatorProvider, 
                               SystemId clientId)
        : base(subUidT, activityManager, subscriptionManager, modelContext, baseTFactory, logger, resultConverter, publishMediatorProvider, clientId)
    {
    }
}

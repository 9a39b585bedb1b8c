/*
 * Declares a view that takes all of its behaviour from View and passes every constructor
 * dependency straight to the base unchanged. Its only change is the source endpoint for transfer
 * configuration, which is built from the view's own Id and tagged as offline.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

public class TemplateEditView : View, ITemplateEditView
{
    public TemplateEditView(string browsePath, IActivityManager activityManager,
        ITopLevelFunctionalGroupFactory topLevelFunctionalFactory, IParameterFactory parameterFactory,
        IBlockFactory blockFactory, ILogger logger, ISubscriptionActivityManager subscriptionActivityManager, IModelContext modelContext, IBaseTFactory baseTFactory,
        IUidResultConverter uidResultConverter, IImageFactory imageFactory, IActionFactory actionFactory,
        IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory,
        IRefreshRelationFactory refreshRelationFactory, SystemId systemId)
        : base(browsePath, activityManager, topLevelFunctionalFactory, parameterFactory, blockFactory, logger, subscriptionActivityManager, modelContext, baseTFactory, uidResultConverter,
            imageFactory, actionFactory, ddTemplateFactory, unitRelationFactory,
            refreshRelationFactory, systemId)
    {
    }

    /// <summary>
    /// The result uses only the inherited Id and the fixed ViewEnum.Offline value. The browse path
    /// and system id given to the constructor play no part in it.
    /// </summary>
    protected override TransferConfigEndPoint GetSourceTransferConfigEndPoint()
    {
        return new TransferConfigEndPoint(Id, ViewEnum.Offline);
    }
}

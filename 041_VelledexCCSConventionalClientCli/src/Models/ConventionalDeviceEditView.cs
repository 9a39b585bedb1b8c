/*
 * Edit-form device view. It inherits all construction and behaviour from View and changes only one
 * thing: it names its transfer-config source endpoint as this view's Id paired with ViewEnum.EDIT.
 * The factory constructs it and then drives its initialization.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Conventional.Client.Client.Models
{
    /// <summary>
    /// IConventionalDeviceEditView implementation
    /// </summary>
    public class ConventionalDeviceEditView : View, IConventionalDeviceEditView
    {
        /// <summary>
        /// Every argument is passed straight to the View base in the same order. The system
        /// identification path decides which object the view is bound to.
        /// </summary>
        public ConventionalDeviceEditView(string systemIdentificationPath,
                                          IActivityManager activityManager,
                                          ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory,
                                          IParameterFactory parameterFactory, IBlockFactory blockFactory,
                                          ILogger logger, ISubscriptionActivityManager subscriptionActivityManager,
                                          IModelContext modelContext, IBaseTFactory baseTFactory,
                                          IUidResultConverter uidResultConverter, IImageFactory imageFactory,
                                          IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory,
                                          IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory,
                                          SystemId systemId) :
            base(systemIdentificationPath, activityManager, topLevelFunctionalGroupFactory, parameterFactory, blockFactory,
                 logger, subscriptionActivityManager, modelContext, baseTFactory, uidResultConverter, imageFactory, actionFactory,
                 ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId)
        {
        }

        /// <summary>
        /// Overrides the base hook so that the endpoint is built from the inherited Id and the EDIT
        /// view kind.
        /// </summary>
        protected override TransferConfigEndPoint GetSourceTransferConfigEndPoint()
        {
            return new TransferConfigEndPoint(Id, ViewEnum.EDIT);
        }
    }
}

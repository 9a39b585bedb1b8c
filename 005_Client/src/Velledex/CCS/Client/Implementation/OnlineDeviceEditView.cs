/*
 * Declares the online device edit view as a ControllerNode that adds no members of its own.
 * Everything the view does comes from ControllerNode, and the class ties that behaviour to the
 * IOnlineDeviceEditView interface. Its constructor only forwards its dependencies, so how and when
 * they are used is decided entirely in the base class.
 */
namespace Velledex.CCS.Client.Implementation
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Data.View;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces;
    
    /// <summary>
    /// Unlike the offline view, this class derives from ControllerNode rather than from
    /// ScanDeviceView and overrides nothing. Any IOnlineDeviceEditView members must therefore
    /// already be provided by ControllerNode.
    /// </summary>
    public class OnlineDeviceEditView : ControllerNode, Velledex.CCS.Client.Interfaces.IOnlineDeviceEditView
    {
        /// <summary>
        /// Forwards all sixteen arguments to ControllerNode in declaration order. The parameter
        /// list matches the one the offline view passes to its own base, so a change to either base
        /// signature must be reflected here.
        /// </summary>
        public OnlineDeviceEditView(string id, Velledex.CCS.InformationModel.Interfaces.IActivityManager activityManager, Velledex.CCS.Client.Implementation.ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, Velledex.CCS.Client.Implementation.IParameterFactory parameterFactory, Velledex.CCS.Client.Implementation.IBlockFactory blockFactory, Velledex.CCS.Common.Logging.Interfaces.ILogger logger, Velledex.CCS.InformationModel.Interfaces.ISubscriptionActivityManager subscriptionActivityManager, Velledex.CCS.Client.Interfaces.IModelContext modelContext, Velledex.CCS.Client.Implementation.IBaseTFactory baseTFactory, Velledex.CCS.Client.Interfaces.IUidResultConverter uidResultConverter, Velledex.CCS.Client.Implementation.IImageFactory imageFactory, Velledex.CCS.Client.Implementation.IActionFactory actionFactory, Velledex.CCS.Client.Implementation.IDdTemplateFactory ddTemplateFactory, Velledex.CCS.Client.Implementation.IUnitRelationFactory unitRelationFactory, Velledex.CCS.Client.Implementation.IRefreshRelationFactory refreshRelationFactory, Velledex.CCS.Common.Data.SystemId systemId) : 
                base(id, activityManager, topLevelFunctionalGroupFactory, parameterFactory, blockFactory, logger, subscriptionActivityManager, modelContext, baseTFactory, uidResultConverter, imageFactory, actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId)
        {
        }
    }
}

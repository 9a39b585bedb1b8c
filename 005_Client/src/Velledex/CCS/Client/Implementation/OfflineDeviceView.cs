/*
 * Models a device's offline configuration as a scan-device view. It inherits its behaviour from
 * ScanDeviceView and overrides one thing: the source endpoint used when configuration data is
 * transferred out of this view. The constructor hands every dependency to the base unchanged, so
 * the factories, logger, model context and system id it receives are the ones the base class works
 * with.
 */
namespace Velledex.CCS.Client.Implementation
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Data.TransferConfig;
    using Velledex.CCS.Common.Data.View;
    using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces;
    
    /// <summary>
    /// Because the class is not abstract and declares only the transfer-endpoint override, every
    /// member of IOfflineDeviceView must already be satisfied by what ScanDeviceView provides.
    /// </summary>
    public class OfflineDeviceView : ScanDeviceView, Velledex.CCS.Client.Interfaces.IOfflineDeviceView
    {
        /// <summary>
        /// Does no work of its own. All sixteen arguments go to the base constructor in the same
        /// order, so any change to ScanDeviceView's constructor signature has to be mirrored here.
        /// </summary>
        public OfflineDeviceView(string id, Velledex.CCS.InformationModel.Interfaces.IActivityManager activityManager, Velledex.CCS.Client.Implementation.ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, Velledex.CCS.Client.Implementation.IParameterFactory parameterFactory, Velledex.CCS.Client.Implementation.IBlockFactory blockFactory, Velledex.CCS.Common.Logging.Interfaces.ILogger logger, Velledex.CCS.InformationModel.Interfaces.ISubscriptionActivityManager subscriptionActivityManager, Velledex.CCS.Client.Interfaces.IModelContext modelContext, Velledex.CCS.Client.Implementation.IBaseTFactory baseTFactory, Velledex.CCS.Client.Interfaces.IUidResultConverter uidResultConverter, Velledex.CCS.Client.Implementation.IImageFactory imageFactory, Velledex.CCS.Client.Implementation.IActionFactory actionFactory, Velledex.CCS.Client.Implementation.IDdTemplateFactory ddTemplateFactory, Velledex.CCS.Client.Implementation.IUnitRelationFactory unitRelationFactory, Velledex.CCS.Client.Implementation.IRefreshRelationFactory refreshRelationFactory, Velledex.CCS.Common.Data.SystemId systemId) : 
                base(id, activityManager, topLevelFunctionalGroupFactory, parameterFactory, blockFactory, logger, subscriptionActivityManager, modelContext, baseTFactory, uidResultConverter, imageFactory, actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId)
        {
        }
        
        /// <summary>
        /// Supplies the source endpoint when configuration data is transferred from this view. It
        /// pairs this view's Id with the Offline view, so a transfer taken from the offline view reads
        /// the device's offline configuration.
        /// </summary>
        protected override Velledex.CCS.Common.Data.TransferConfig.TransferConfigEndPoint GetSourceTransferConfigEndPoint()
        {
            // A new endpoint object is built on every call rather than cached, so separate callers
            // never share one instance.
            return new Velledex.CCS.Common.Data.TransferConfig.TransferConfigEndPoint(this.Id, Velledex.CCS.Common.Data.View.ViewEnum.Offline);
        }
    }
}

/*
 * Defines the offline device-editing variant of a scan device view. Its only addition to
 * ScanDeviceView is the transfer endpoint it reports as a source, which is tagged with the Offline
 * kind. The constructor forwards every dependency unchanged and keeps no state of its own.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.View;
using System.Diagnostics.Contracts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Inherits all scanning and view behaviour from ScanDeviceView and implements
    /// IOfflineDeviceEditView using those inherited members.
    /// </summary>
    public class OfflineDeviceEditView : ScanDeviceView, IOfflineDeviceEditView
    {
        #region Constructors

        /// <summary>
        /// All arguments are passed through to ScanDeviceView in the same order, so any argument
        /// validation happens in the base chain.
        /// </summary>
        public OfflineDeviceEditView(string rootPath,IActivityManager activityManager,ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory,IParameterFactory parameterFactory,IBlockFactory blockFactory,ILogger logger,ISubscriptionActivityManager subscriptionActivityManager,IModelContext modelContext,IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, IImageFactory imageFactory, IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory, SystemId systemId)
           : base(rootPath, activityManager, topLevelFunctionalGroupFactory, parameterFactory, blockFactory, logger, subscriptionActivityManager, modelContext, baseTFactory, uidResultConverter, imageFactory, actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId)
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Marks this view as the source end of a transfer, identified by this view's Id and the
        /// Offline view kind.
        /// </summary>
        protected override TransferConfigEndPoint GetSourceTransferConfigEndPoint()
        {
            // This override replaces the endpoint that ScanDeviceView would otherwise supply. Two
            // offline edit views produce endpoints that differ only by Id.
            return new TransferConfigEndPoint(this.Id, ViewEnum.Offline);
        }

        #endregion
    }
}

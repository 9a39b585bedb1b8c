/*
 * Specialises the client View for historic editing: it forwards every dependency unchanged to the
 * base class and overrides only the hook that reports which transfer-configuration source it
 * represents.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.TransferConfig;

	/// <summary>
	/// The fully qualified base name keeps the client View class apart from
	/// Velledex.CCS.Common.Data.View, whose ViewEnum the override uses.
	/// </summary>
	public class HistoricEditView : Velledex.CCS.Client.Implementation.View, IHistoricEditView
	{
        /// <summary>
        /// Adds no state or checks of its own; any null handling for these sixteen arguments is
        /// left to the base constructor.
        /// </summary>
        public HistoricEditView(string id, IActivityManager activityManager, ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, IBlockFactory blockFactory, ILogger logger, ISubscriptionActivityManager subscriptionActivityManager, IModelContext context, IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, IImageFactory imageFactory, IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory, SystemId systemId)
            : base(id, activityManager, topLevelFunctionalGroupFactory, parameterFactory, blockFactory, logger, subscriptionActivityManager, context, baseTFactory, uidResultConverter, imageFactory, actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId)
        {
        }

		/// <summary>
		/// A new endpoint is built on each call from the inherited Id, so it reflects whatever Id
		/// the base holds at that moment.
		/// </summary>
		protected override TransferConfigEndPoint GetSourceTransferConfigEndPoint()
		{
			// The endpoint pairs this view's Id with ViewEnum.Historic. Changing the enum changes
			// which view kind the transfer reports as its source.
			return new TransferConfigEndPoint(Id, Velledex.CCS.Common.Data.View.ViewEnum.Historic);
		}
	}

/*
 * Represents an online device as a ControllerNode seen through IOnlineDeviceView, and adds no
 * members of its own. The constructor forwards every factory, activity manager, the model context
 * and the system id unchanged, in the same order, to the ControllerNode constructor. All behavior,
 * including any argument checks, therefore comes from the base class.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Implementation
{
	public class OnlineDevice : ControllerNode, IOnlineDeviceView
	{
		public OnlineDevice(string browsePath, IActivityManager activityManager, ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, IBlockFactory blockFactory, ILogger logger, ISubscriptionActivityManager subActivityManager, IModelContext modelContext, IBaseTFactory baseTFactory, IUidResultConverter uidConverter, IImageFactory imageFactory,
									IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory, SystemId systemId)
            : base(browsePath, activityManager, topLevelFunctionalGroupFactory, parameterFactory, blockFactory, logger, subActivityManager, modelContext, baseTFactory, uidConverter, imageFactory, actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId)
		{

		}
	}
}

/*
 * Exposes an information-model node as IDdTemplate without adding behaviour; every constructor
 * argument is passed unchanged to BaseNode.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data;

public class DdTemplateNode : BaseNode, IDdTemplate
{
	public DdTemplateNode(Node informationModelNode, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager , ILogger logger, IModelContext modelContext, SystemId systemId )
		:base( informationModelNode, activityManager, subscriptionActivityManager, logger, modelContext, systemId )
	{
	}
}

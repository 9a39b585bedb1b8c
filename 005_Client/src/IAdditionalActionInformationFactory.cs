/*
 * Creates additional action information for a node from an action type, a numeric id, model
 * context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IAdditionalActionInformationFactory
{
    IAdditionalActionInformation CreateAdditionalActionInformation(NodeId nodeId, ActionTypeEnum actionType, uint id, IModelContext modelContext, SystemId systemId);
}

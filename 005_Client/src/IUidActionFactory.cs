/*
 * Creates a UID action for a node id, context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IUidActionFactory
{
    IUidAction CreateUidAction(NodeId nodeId, IModelContext modelContext, SystemId systemId);
}

/*
 * Creates a UID axis for a node id, context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IUidAxisFactory
{
    IUidAxis CreateUidAxis(NodeId nodeId, IModelContext modelContext, SystemId systemId);
}

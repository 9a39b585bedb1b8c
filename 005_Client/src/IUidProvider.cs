/*
 * Creates a UID from either a Node or a NodeId within a context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IUidProvider
{
    IUid CreateUid(Node node, IModelContext modelContext, SystemId systemId);
    IUid CreateUidFromNodeId(NodeId nodeId, IModelContext modelContext, SystemId systemId);
}

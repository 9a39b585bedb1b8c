/*
 * Creates a relations parameter for a node id in one context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IRelationsParameterFactory
{
    IRelationsParameter CreateRelationsParameter(NodeId nodeId, IModelContext modelContext, SystemId systemId);
}

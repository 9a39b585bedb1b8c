/*
 * Creates a write-as-one parameter for a node id, context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IWriteAsOneParameterFactory
{
    IWriteAsOneParameter CreateWriteAsOneParameter(NodeId nodeId, IModelContext modelContext, SystemId systemId);
}

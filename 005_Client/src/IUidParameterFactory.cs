/*
 * Creates a UID parameter for a node id, with its variable type given explicitly.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IUidParameterFactory
{
    IUidParameter CreateUidParameter(NodeId nodeId, VariableTypeEnum variableType, IModelContext modelContext, SystemId systemId);
}

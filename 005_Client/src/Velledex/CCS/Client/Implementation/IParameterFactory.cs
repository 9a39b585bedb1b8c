/*
 * Creates a parameter either from a loaded Node or from just its NodeId, within the given model
 * context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
    public interface IParameterFactory
    {
        IParameter CreateParameter(Node node, IModelContext modelContext, SystemId systemId);
        IParameter CreateParameterFromNodeId(NodeId nodeId, IModelContext modelContext, SystemId systemId);
    }
}

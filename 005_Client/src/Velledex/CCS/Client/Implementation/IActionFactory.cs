/*
 * Creates an action either from a NodeId or from a loaded Node, bound to a model context and
 * system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
namespace Velledex.CCS.Client.Implementation
{
    public interface IActionFactory
    {
        IAction CreateAction(NodeId nodeId, IModelContext modelContext, SystemId systemId);
        IAction CreateActionFromNode(Node node, IModelContext modelContext, SystemId systemId);
    }
}

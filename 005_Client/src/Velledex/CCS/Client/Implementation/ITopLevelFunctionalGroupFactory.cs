/*
 * Creates a top-level functional group either from a Node or by a path string, for a given model
 * context and system id.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
    public interface ITopLevelFunctionalGroupFactory
    {
        ITopLevelFunctionalGroup CreateTopLevelFunctionalGroup(Node node, IModelContext modelContext, SystemId systemId);
        ITopLevelFunctionalGroup CreateTopLevelFunctionalGroupByPath(string path, IModelContext modelContext, SystemId systemId);
    }
}

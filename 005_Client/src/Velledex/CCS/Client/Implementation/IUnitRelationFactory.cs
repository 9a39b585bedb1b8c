/*
 * Creates a unit relation from an information model node, scoped to a context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
    public interface IUnitRelationFactory
    {
        IUnitRelation CreateUnitRelation(Node node, IModelContext modelContext, SystemId systemId);
    }
}

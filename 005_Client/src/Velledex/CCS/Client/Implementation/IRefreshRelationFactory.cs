/*
 * Creates a refresh relation from an information model node for a given context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
    public interface IRefreshRelationFactory
    {
        IRefreshRelation CreateRefreshRelation(Node node, IModelContext modelContext, SystemId systemId);
    }
}

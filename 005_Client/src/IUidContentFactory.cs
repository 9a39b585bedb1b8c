/*
 * Builds UID content from a BaseRecord, or graph content from a Graph, each scoped to a model
 * context and system.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

public interface IUidContentFactory
{
    IUidContent CreateUidContent(BaseRecord record, IModelContext modelContext, SystemId systemId);
    IUidGraphContent CreateUidGraphContent(Graph graph, IModelContext modelContext, SystemId systemId);
}

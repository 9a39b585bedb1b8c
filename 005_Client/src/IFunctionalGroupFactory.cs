/*
 * Builds a functional group from a model node for one context and system.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

public interface IFunctionalGroupFactory
{
    IFunctionalGroup CreateFunctionalGroup(Node node, IModelContext modelContext, SystemId systemId);
}

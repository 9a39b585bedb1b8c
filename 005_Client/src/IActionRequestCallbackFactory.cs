/*
 * Builds an action request callback bound to a given model context and system identifier.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public interface IActionRequestCallbackFactory
{
    Velledex.CCS.InformationModel.Interfaces.Specifiers.IActionRequestCallback CreateActionRequestCallback(IModelContext modelContext, SystemId systemId);
}

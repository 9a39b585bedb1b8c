using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Combines system loading, bulk edit and transfer gating with reference management, all addressed
/// by SystemId.
/// </summary>
public interface ISystemReferenceService:ISystemLoader,IBulkEditGate,ITransferGate
{
	bool TryAssignReference(SystemId systemId, Reference reference);

	Dictionary<string, TransferParameterContainer> GetSystemTransferParameters(SystemId systemId);

	IEnumerable<Reference> GetSystemReferences(SystemId systemId);

	/// <summary>
	/// The enabled flag matches ConfigurationPublishingSetup.IsEnabled for the same node.
	/// </summary>
	void ApplyConfiguration(IConfigurationReferenceNode node, bool enabled, CallContext context);

	/// <summary>
	/// Returns a holder whose HasChanges flag tracks edits to its reference.
	/// </summary>
	IReferenceHolder CreateReferenceEditor(SystemId systemId, Reference reference);

	bool CanEditSystem(SystemId systemId);

	bool IsSystemLocked(SystemId systemId);
}

/*
 * Combines system loading with marked-item and modified-item subscriptions in one service keyed by
 * SystemId. For a system, callers can check whether a reference has a value, get transfer
 * parameters or modified references, notify its subscribers and set its parameter values. Callers
 * can also read and cache a node's attributes.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface ISystemReferenceService:ISystemLoader,IBulkEditGate,ITransferGate
{
	bool HasValueForReference(SystemId systemId, Reference reference);

	Dictionary<string, TransferParameterContainer> GetTransferParameters(SystemId systemId);

	IEnumerable<Reference> GetModifiedReferences(SystemId systemId);

	void ReadAttributesAndCache(IConfigurationReferenceNode node, bool enabled, CallContext context);

	/// <summary>
	/// Returns a holder whose enabled flag is the transfer flag of its reference.
	/// </summary>
	IReferenceHolder GetReferenceValue(SystemId systemId, Reference reference);

	bool NotifySubscribersForSystem(SystemId systemId);

	bool SetParameterValues(SystemId systemId);
}

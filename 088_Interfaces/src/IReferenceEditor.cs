/*
 * Edits the set of references for the system in SystemId. It can add a reference with a read-only
 * flag, type and size, default value and name, and it can clear the set. It also checks membership
 * and transfer, lists the references and snapshots transfer parameters by string key.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IReferenceEditor
{
	SystemId SystemId { get; set; }

	bool TryAdd(Reference reference, bool isReadOnly, ParameterTypeAndSize typeAndSize, DefaultValue defaultValue, string name);

	bool ClearAll();

	bool ShouldTransfer(Reference reference);

	bool Contains(Reference reference);

	List<Reference> GetReferences();

	Dictionary<string, TransferParameterContainer> Snapshot();

	/// <summary>
	/// Returns a string-keyed map of booleans rather than one overall result.
	/// </summary>
	Dictionary<string, bool> RemoveRange(List<Reference> references);
}

/*
 * Lists the supported types and gives a name for a reference.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface ITypeCatalog
{
	IEnumerable<Type> SupportedTypes { get; }

	string GetReferenceName(Reference reference);
}

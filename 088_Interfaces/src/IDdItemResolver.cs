/*
 * Resolves names to DD item types, reference identifiers and lookups, and loads an XML element for
 * an item type and owner.
 */
using System;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

public interface IDdItemResolver
{
	void LoadElement(XElement element, Type itemType, Type ownerType, DdItemReferenceIdentifier referenceIdentifier);

	Type ResolveType(string name);

	DdItemReferenceIdentifier ResolveReferenceIdentifier(string name);

	DdItemReference ResolveLookup(string name);

	/// <summary>
	/// Returns a status and also passes a message out.
	/// </summary>
	Velledex.CCS.Common.Status.Status ValidateDdItem(Type itemType, Type ownerType, DdItemReferenceIdentifier referenceIdentifier, out string message);
}

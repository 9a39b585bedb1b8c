/*
 * Supplies the Items kind of DD item through the DdItemProvider base. The constructor registers
 * ItemTypeEnum.Items, and CreateDdItem returns a new empty Items object.
 * CreateDdItemReferenceIdentifier checks both arguments, merges them with the inherited
 * BuildCompoundKey and wraps the key in an AttributeKeywordReferenceIdentifier.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Creates Items DD items and their reference identifiers.
/// </summary>
public class ItemsFactory : DdItemProvider
{
	/// <inheritdoc />
	public ItemsFactory()
	{
		// The type set here must stay the same as the one passed to the identifier constructor
		// below, so change both together.
		SetItemType(ItemTypeEnum.Items);
	}

	/// <inheritdoc />
	public override Velledex.CCS.Configuration.Interfaces.Items.DDItem.DdItem CreateDdItem(EddServiceReference eddServiceReference)
	{
		// The service reference is never read, so every call returns a fresh object that carries
		// no per-item data.
		return new Velledex.CCS.Configuration.Interfaces.Items.DDItem.Items();
	}

	/// <inheritdoc />
	public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
		CompoundKey childAttributeAccessKey,
		ReferenceIdentifier parentReferenceIdentifier)
	{
		// Both checks run before BuildCompoundKey, so it never receives null; a null argument
		// throws ArgumentNullException naming that parameter.
		if (childAttributeAccessKey == null)
		{
			throw new ArgumentNullException(nameof(childAttributeAccessKey));
		}

		if (parentReferenceIdentifier == null)
		{
			throw new ArgumentNullException(nameof(parentReferenceIdentifier));
		}

		var compoundAttributeAccessKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);

		return new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Items, compoundAttributeAccessKey);
	}
}

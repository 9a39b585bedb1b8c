/*
 * Supplies Plugin DD items through the DdItemProvider base. The constructor registers
 * ItemTypeEnum.Plugin, and CreateDdItem names each new Plugin after the SymbolName feature of the
 * service reference. CreateDdItemReferenceIdentifier checks both inputs, merges them with the
 * inherited BuildCompoundKey and returns an IdedNonValueItemReferenceIdentifier.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;
using DdItem = Velledex.CCS.Configuration.Interfaces.Items.DDItem.DdItem;

/// <summary>
/// Creates Plugin DD items and their reference identifiers.
/// </summary>
public class PluginFactory : DdItemProvider
{
	/// <inheritdoc />
	public PluginFactory()
	{
		// This must match the item type passed to the identifier constructor at the end of the
		// class.
		SetItemType(ItemTypeEnum.Plugin);
	}

	/// <inheritdoc />
	public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
	{
		// The feature value is used only in string form; a null eddServiceReference throws
		// NullReferenceException because nothing guards it.
		var featureValue = eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value;

		return new Velledex.CCS.Configuration.Interfaces.Items.DDItem.Plugin(featureValue.ToString());
	}

	/// <inheritdoc />
	public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
		CompoundKey childAttributeAccessKey,
		ReferenceIdentifier parentReferenceIdentifier)
	{
		if (childAttributeAccessKey == null)
		{
			throw new ArgumentNullException(nameof(childAttributeAccessKey));
		}

		if (parentReferenceIdentifier == null)
		{
			throw new ArgumentNullException(nameof(parentReferenceIdentifier));
		}

		var compoundAttributeAccessKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);

		// This identifier kind is shared with List and Menu, the other factories that read the
		// symbol name.
		return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Plugin, compoundAttributeAccessKey);
	}
}

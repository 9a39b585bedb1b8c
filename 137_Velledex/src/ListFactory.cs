/*
 * Supplies List DD items through the DdItemProvider base. Unlike the argument-free factories,
 * CreateDdItem reads two values from the service reference: the ItemId of the last element of its
 * identifier's access key, and the SymbolName feature value as a string. Reference identifiers are
 * IdedNonValueItemReferenceIdentifier objects built from the inherited BuildCompoundKey result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Creates List DD items and their reference identifiers.
/// </summary>
public class ListFactory : DdItemProvider
{
	/// <inheritdoc />
	public ListFactory()
	{
		SetItemType(ItemTypeEnum.List);
	}

	/// <inheritdoc />
	public override Velledex.CCS.Configuration.Interfaces.Items.DDItem.DdItem CreateDdItem(EddServiceReference eddServiceReference)
	{
		// There is no null guard here, so a null eddServiceReference throws
		// NullReferenceException.
		var eddItemReferenceIdentifier = eddServiceReference.EddServiceReferenceIdentifier;

		// Last() takes the final key element, where the item id is read; an empty KeyElements
		// sequence makes it throw InvalidOperationException.
		var itemIdKeyElement = eddItemReferenceIdentifier.AttributeAccessKey.KeyElements.Last();

		var featureValue = eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value;

		// The symbol name becomes the List's first constructor argument and the item id its
		// second, so keep that order.
		return new Velledex.CCS.Configuration.Interfaces.Items.DDItem.List(featureValue.ToString(), itemIdKeyElement.ItemId);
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

		// Because of the guards above, BuildCompoundKey always gets two non-null arguments here.
		var compoundAttributeAccessKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);

		return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.List, compoundAttributeAccessKey);
	}
}

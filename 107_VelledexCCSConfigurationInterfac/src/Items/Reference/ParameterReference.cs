/*
 * Holds a reference to a named parameter whose name must be non-null.
 * GetParameterReferenceWithoutBit follows the same steps as the member variant: for an identifier
 * resolving to Bit it drops all Bit elements from the access key and returns a new Variable
 * reference. Here the variable's name is ParameterName itself, not a bracket-stripped item name.
 * ToString prefers the identifier's full string and falls back to ParameterName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
	public class ParameterReference : Reference
	{
		public string ParameterName
		{
			get;
			private set;
		}

		public ParameterReference(DdItemReferenceIdentifier identifier, DdItem ddItem, string parameterName)
			: base(identifier, ddItem)
		{
			if (parameterName == null)
			{
				throw new ArgumentNullException("parameterName");
			}
			ParameterName = parameterName;
		}

		public ParameterReference GetParameterReferenceWithoutBit()
		{
			if (Identifier is IdedValueItemReferenceIdentifier && Identifier.ResolvedItemType == ItemTypeEnum.Bit)
			{
				IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier = (IdedValueItemReferenceIdentifier)Identifier;
				List<ReferenceIdentifierElement> elements = new List<ReferenceIdentifierElement>();
				// Keeps the remaining elements in their order, so [A, Bit] leaves [A].
				foreach (ReferenceIdentifierElement referenceIdentifierElement in idedValueItemReferenceIdentifier.ValueAccessKey.KeyElements)
				{
					if (referenceIdentifierElement.ItemType != ItemTypeEnum.Bit)
					{
						elements.Add(referenceIdentifierElement);
					}
				}
				CompoundKey newKey = new CompoundKey(elements);
				// The rebuilt key fills both key arguments, the type becomes Variable, and the
				// variable's id is taken from the last kept element.
				return new ParameterReference(new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, newKey, newKey), new Variable(ParameterName, newKey.KeyElements.Last().ItemId), ParameterName);
			}
			return this;
		}

		public override string ToString()
		{
			if (Identifier is IdedValueItemReferenceIdentifier)
			{
				return ((IdedValueItemReferenceIdentifier)Identifier).ToFullString();
			}
			return ParameterName;
		}
	}
}

/*
 * Holds a reference to a named member plus description and help attributes, all required non-null
 * at construction. GetMemberReferenceWithoutBit turns a reference that resolves to Bit into one
 * aimed at a Variable: it drops every Bit element from the access key and builds the variable from
 * the remaining key and the current item's name. ToString prefers the identifier's full string and
 * otherwise returns the member name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
	public class MemberReference : Reference
	{
		public string MemberName
		{
			get;
			private set;
		}

		public ReferenceAttribute<string> MemberHelp
		{
			get;
			private set;
		}

		public ReferenceAttribute<string> MemberDescription
		{
			get;
			private set;
		}

		public MemberReference(DdItemReferenceIdentifier identifier, DdItem ddItem, string memberName, ReferenceAttribute<string> memberDescription, ReferenceAttribute<string> memberHelp)
			: base(identifier, ddItem)
		{
			if (memberName == null)
			{
				throw new ArgumentNullException("memberName");
			}
			if (memberDescription == null)
			{
				throw new ArgumentNullException("memberDescription");
			}
			if (memberHelp == null)
			{
				throw new ArgumentNullException("memberHelp");
			}
			MemberName = memberName;
			MemberDescription = memberDescription;
			MemberHelp = memberHelp;
		}

		public MemberReference GetMemberReferenceWithoutBit()
		{
			// Any other identifier, or one resolving to another type, returns this unchanged; a
			// rebuilt reference keeps MemberName, MemberDescription and MemberHelp.
			if (Identifier is IdedValueItemReferenceIdentifier && Identifier.ResolvedItemType == ItemTypeEnum.Bit)
			{
				IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier = (IdedValueItemReferenceIdentifier)Identifier;
				List<ReferenceIdentifierElement> elements = new List<ReferenceIdentifierElement>();
				// Order is kept and only Bit-typed elements are skipped, so elements [A, B, Bit]
				// leave [A, B].
				foreach (ReferenceIdentifierElement referenceIdentifierElement in idedValueItemReferenceIdentifier.ValueAccessKey.KeyElements)
				{
					if (referenceIdentifierElement.ItemType != ItemTypeEnum.Bit)
					{
						elements.Add(referenceIdentifierElement);
					}
				}
				CompoundKey newKey = new CompoundKey(elements);
				// The rebuilt key fills both key arguments, and the item type becomes Variable.
				IdedValueItemReferenceIdentifier ddItemRefIdent = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, newKey, newKey);
				// Removes every square bracket, so "x[2]" becomes "x2"; the cast throws
				// InvalidCastException if DdItem is not an IdedItem.
				string name = ((IdedItem)base.DdItem).Name.Replace("[", "").Replace("]", "");
				return new MemberReference(ddItemRefIdent, new Variable(name, newKey.KeyElements.Last().ItemId), MemberName, MemberDescription, MemberHelp);
			}
			return this;
		}

		public override string ToString()
		{
			// Only IdedValueItemReferenceIdentifier supplies a full string; other identifiers fall
			// back to MemberName.
			if (Identifier is IdedValueItemReferenceIdentifier)
			{
				return ((IdedValueItemReferenceIdentifier)Identifier).ToFullString();
			}
			return MemberName;
		}
	}
}

/*
 * Reference grouping other references as VectorItems with a Description; both must be non-null.
 * The enumerable is stored as passed rather than copied, so later changes to its backing
 * collection show through, and a lazy sequence runs again on each enumeration.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
	public class VectorReference : Reference
	{
		public string Description
		{
			get;
			private set;
		}

		public IEnumerable<Reference> VectorItems
		{
			get;
			private set;
		}

		public VectorReference(DdItemReferenceIdentifier identifier, DdItem ddItem, string description, IEnumerable<Reference> vectorItems)
			: base(identifier, ddItem)
		{
			if (description == null)
			{
				throw new ArgumentNullException("description");
			}
			if (vectorItems == null)
			{
				throw new ArgumentNullException("vectorItems");
			}
			Description = description;
			VectorItems = vectorItems;
		}
	}
}

/*
 * Marks a reference to a keyword or block item, with equality limited to this subtype.
 */
using System;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    public class ItemKeywordReferenceIdentifier : DdItemReferenceIdentifier
    {
        public ItemKeywordReferenceIdentifier(ItemTypeEnum resolvedItemType)
            : base(resolvedItemType)
        {
            // Only Keyword and Block are accepted; any other type throws.
            if (resolvedItemType != ItemTypeEnum.Keyword && (resolvedItemType != ItemTypeEnum.Block))
            {
                throw new ArgumentException("Wrong resolved item type");
            }
        }

        /// <summary>
        /// Instances of other subtypes never compare equal, even when their base state matches.
        /// </summary>
        public override bool Equals(ReferenceIdentifier identifier2)
        {
            if (ReferenceEquals(this, identifier2))
                return true;
            else if (!(identifier2 is ItemKeywordReferenceIdentifier))
                return false;
            else
                return base.Equals(identifier2);
        }

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    /// <summary>
    /// Absract class, that contains fields and methods, uses in dd items references
    /// </summary>
    public abstract class DdItemReferenceIdentifier : ReferenceIdentifier
    {
        /// <summary>
        /// Settable after construction; changing it alters Equals and GetHashCode, so an instance
        /// used as a dictionary key must not be changed.
        /// </summary>
        public ItemTypeEnum ResolvedItemType { get; set; }

        protected DdItemReferenceIdentifier(ItemTypeEnum resolvedItemType)
        {
            this.ResolvedItemType = resolvedItemType;
        }

        /// <summary>
        /// Two identifiers of this level are equal when both are DdItemReferenceIdentifier with the
        /// same resolved item type; subclasses add their own key checks on top of this.
        /// </summary>
        public override bool Equals(ReferenceIdentifier identifier2)
        {
            if (this == identifier2)
            {
                return true;
            }

            if (ReferenceEquals(identifier2, null))
            {
                return false;
            }

            if (!(identifier2 is DdItemReferenceIdentifier)) return false;

            var ddRid2 = identifier2 as DdItemReferenceIdentifier;

            return this.ResolvedItemType == ddRid2.ResolvedItemType;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.ResolvedItemType.GetHashCode();
        }

        /// <summary>
        /// Returns true if the value access keys of this identifier is equal to other.
        /// </summary>
        public virtual bool ValueAccessKeyEquals(DdItemReferenceIdentifier identifier2)
        {
            // Returns false by default, so identifiers without a value access key never match on
            // it.
            return false;
        }

        public override string ToFullString()
        {
            return ResolvedItemType.ToString();
        }
    }
}

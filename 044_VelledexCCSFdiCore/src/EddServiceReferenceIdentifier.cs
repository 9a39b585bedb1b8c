using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Identifies an item the EDD service returned: its resolved item type and its attribute access key
    /// (one element per key row of the engine's reference), optionally with the association class member
    /// it names.
    /// </summary>
    public class EddServiceReferenceIdentifier : IdedItemReferenceIdentifier
    {
        /// <summary>
        /// Creates the identifier of an item from its resolved type and attribute access key.
        /// </summary>
        public EddServiceReferenceIdentifier(ItemTypeEnum resolvedItemType, CompoundKey attributeAccessKey)
            : base(resolvedItemType, attributeAccessKey)
        {
        }

        /// <summary>
        /// Creates the identifier of an element together with the association class member it names;
        /// callers pass -1 when it names none.
        /// </summary>
        public EddServiceReferenceIdentifier(EddServiceReferenceIdentifier elementIdentifier, int associationClassMemberIdentifier)
            : base(elementIdentifier.ResolvedItemType, elementIdentifier.AttributeAccessKey)
        {
            AssociationClassMemberIdentifier = associationClassMemberIdentifier;
        }

        /// <summary>
        /// The element itself: the same type and key without the association class member.
        /// </summary>
        public EddServiceReferenceIdentifier ElementIdentifier => new EddServiceReferenceIdentifier(ResolvedItemType, AttributeAccessKey);

        /// <summary>
        /// The association class member the identifier names; null when it was created without one.
        /// </summary>
        public int? AssociationClassMemberIdentifier { get; }

        public override string ToString()
        {
            return $"{ResolvedItemType} {GetAttributeAccessKeyAsString()}";
        }
    }
}

using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    /// <summary>
    /// Identifies a row in the UIF reference table.
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public class ReferenceIdentifierElement : IEquatable<ReferenceIdentifierElement>
    {

        ItemTypeEnum itemType ;

        uint itemId;

        /// <summary>
        /// Element type identifies the reference block
        /// </summary>
        public ItemTypeEnum ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }
        /// <summary>
        /// Element identifier, its position in the reference block
        /// </summary>
        public uint ItemId
        {
            get { return itemId; }
            set { itemId = value; }
        }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public ReferenceIdentifierElement()
        {
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="itemType">reference item type</param>
        /// <param name="itemId">reference item id</param>
        public ReferenceIdentifierElement(ItemTypeEnum itemType, uint itemId)
        {
            ItemType = itemType;
            ItemId = itemId;
        }

        /// <summary>
        /// Determines if the compared object contains the same elements as this one.
        /// </summary>
        public bool Equals(ReferenceIdentifierElement identifier2)
        {
            // A null argument is never equal, so callers can compare against a possibly missing
            // element without checking it first.
            if (identifier2 == null)
                return false;
            if (ReferenceEquals(this, identifier2))
                return true;
            // Both parts must match. The type picks the reference block and the id is the position
            // inside it, so the same id in two blocks is a different row.
            if (ItemType != identifier2.ItemType)
                return false;
            return (ItemId == identifier2.ItemId);
        }

        /// <summary>
        /// Hash Code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // XOR of the two part hashes. Equal elements share both parts and so always give equal
            // hashes. The setters are public, so changing either part changes the hash.
            return ItemType.GetHashCode() ^ ItemId.GetHashCode();
        }
    }
}

/*
 * Extends the base reference with a qualifier and an index, both fixed at construction, and adds
 * two operations that depend on the identifier's runtime type. When the identifier is an ided
 * value identifier resolved to a bit, a new reference is built whose key drops every bit element
 * and whose item is a variable named after the original item without brackets; otherwise the same
 * instance is returned. Text output uses the identifier's full string when that identifier type is
 * present.
 */
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    public class ItemReference: Reference
    {
        #region [Properties]
        public ItemQualifierEnum Qualifier
        {
            get => qualifier;
            private set => qualifier = value;
        }
        public uint Index
        {
            get => index;
            private set => index = value;
        }
        #endregion

        #region [Constructors]
        public ItemReference(DdItemReferenceIdentifier identifier, DdItem ddItem, ItemQualifierEnum qualifier, uint index)
            : base(identifier, ddItem)
        {
            Qualifier = qualifier;
            Index = index;
        }
        #endregion

        /// <summary>
        /// Qualifier and Index carry over unchanged to the new reference, so only the identifier
        /// and item differ.
        /// </summary>
        public ItemReference GetItemReferenceWithoutBit()
        {
            if (Identifier is IdedValueItemReferenceIdentifier)
            {
                if (Identifier.ResolvedItemType == ItemTypeEnum.Bit)
                {

                    var elements = new List<ReferenceIdentifierElement>();
                    var enumerator = ((IdedValueItemReferenceIdentifier)Identifier).ValueAccessKey.KeyElements.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var element = enumerator.Current;
                            // Keeps the remaining elements in their original order; the last one
                            // kept supplies the new variable's item id, so at least one non-bit
                            // element must remain.
                            if (element.ItemType != ItemTypeEnum.Bit)
                                elements.Add(element);
                        }
                    }
                    finally
                    {
                        enumerator?.Dispose();
                    }
                    var newKey = new CompoundKey(elements);
                    // The same key is passed for both key arguments of the new variable
                    // identifier.
                    var newIdentifier = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable,
                        newKey, newKey);

                    // Removes every bracket character, so a name like Flags[3] becomes Flags3.
                    var newDdItemName = ((IdedItem)DdItem).Name.Replace("[", "").Replace("]", "");

                    return new ItemReference(newIdentifier, new Variable(newDdItemName, newKey.KeyElements.Last().ItemId),
                        this.Qualifier, this.Index);
                }
            }

            return this;
        }

        public override string ToString()
        {
            if (Identifier is IdedValueItemReferenceIdentifier)
                return ((IdedValueItemReferenceIdentifier)this.Identifier).ToFullString();
            return base.ToString();
        }

        #region [Private fields]
        private ItemQualifierEnum qualifier;
        private uint index;
        #endregion
    }
}

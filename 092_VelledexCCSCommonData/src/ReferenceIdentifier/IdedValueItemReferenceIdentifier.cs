/*
 * Identifies a value reached through a chain of compound-key elements and adds a separate value
 * key alongside the attribute key kept by the base class. Both keys are lists of typed elements
 * with ids. Conversions to text, to a copy without Bit elements and to a Variable-level reference
 * all work on these lists. Equality and value-key comparison check both keys, while hashing comes
 * from the base alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    /// <summary>
    /// The resolved type is checked only by the three-argument constructor, where it must be
    /// Variable or Bit.
    /// </summary>
    public class IdedValueItemReferenceIdentifier : IdedItemReferenceIdentifier
    {



        /// <summary>
        /// Builds an Unknown identifier with an empty attribute key and leaves ValueAccessKey null;
        /// the equality overrides below treat a null value key as a valid state.
        /// </summary>
        public IdedValueItemReferenceIdentifier() : base(ItemTypeEnum.Unknown, new CompoundKey(new List<ReferenceIdentifierElement>()))
        {

        }

        public IdedValueItemReferenceIdentifier(ItemTypeEnum resolvedItemType, CompoundKey attributeAccessKey, CompoundKey valueAccessKey) : base(resolvedItemType, attributeAccessKey)
        {
            // Only Variable or Bit identifiers carry a value path here; any other resolved type is
            // rejected before the value key is stored.
            if (resolvedItemType != ItemTypeEnum.Variable && (resolvedItemType != ItemTypeEnum.Bit))
            {
                throw new ArgumentException("Wrong resolved item type");
            }
            else
            {
                if (valueAccessKey == null) throw new ArgumentNullException("valueAccessKey");
                ValueAccessKey = valueAccessKey;
            }
        }

        public IdedValueItemReferenceIdentifier(UInt32 itemId, ItemTypeEnum itemType) : base(itemType,  itemId)
        {
            // Both keys end up as the same CompoundKey instance, the one the base built from the
            // single id.
            this.ValueAccessKey = this.AttributeAccessKey;
        }

        /// <summary>
        /// May be null, either after the parameterless constructor or through the public setter.
        /// </summary>
        private CompoundKey valueAccessKey;
        public CompoundKey ValueAccessKey
        {
            get { return this.valueAccessKey; }
            set { this.valueAccessKey = value; }
        }

        /// <summary>
        /// Returns the id of the first Variable element in the value key, or 0 when there is none.
        /// For example, elements (5:Members)(12:Variable)(3:Bit) give 12.
        /// </summary>
        public UInt32 GetVariableItemId()
        {
            var variable =
                this.ValueAccessKey.KeyElements.FirstOrDefault(A => A.ItemType == ItemTypeEnum.Variable);

            if (variable != null)
            {
                return variable.ItemId;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Copies both keys into new element objects without any Bit elements. The resolved type is
        /// taken from the last remaining value element, so it must be Variable for the constructor
        /// to accept it. An empty result makes Last() throw.
        /// </summary>
        public IdedValueItemReferenceIdentifier ToFullReferenceIdentifier()
        {
            List<ReferenceIdentifierElement> attributeElements = new List<ReferenceIdentifierElement>();
            foreach (var attributeElement in this.AttributeAccessKey.KeyElements)
            {
                if (attributeElement.ItemType == ItemTypeEnum.Bit)
                {
                    continue;
                }
                attributeElements.Add(new ReferenceIdentifierElement(attributeElement.ItemType, attributeElement.ItemId));
            }

            CompoundKey attrAccessKey = new CompoundKey(attributeElements);

            List<ReferenceIdentifierElement> valueElements = new List<ReferenceIdentifierElement>();
            foreach (var valueElement in this.ValueAccessKey.KeyElements)
            {
                if (valueElement.ItemType == ItemTypeEnum.Bit)
                {
                    continue;
                }
                valueElements.Add(new ReferenceIdentifierElement(valueElement.ItemType, valueElement.ItemId));
            }

            CompoundKey valAccessKey = new CompoundKey(valueElements);

            return new IdedValueItemReferenceIdentifier(valAccessKey.KeyElements.Last().ItemType,
                attrAccessKey, valAccessKey);
        }

        /// <summary>
        /// Writes each non-Bit element as ".(id:type)" and then drops the first dot. For example,
        /// (7,Variable),(2,Member) gives "(7:Variable).(2:Member)".
        /// </summary>
        public override String ToFullString()
        {
            var toString = new StringBuilder();

            foreach (var element in this.ValueAccessKey.KeyElements)
            {
                if (element.ItemType != ItemTypeEnum.Bit)
                {
                    {
                        toString.Append(".");
                    }
                    toString.Append("(");
                    toString.Append(element.ItemId);
                    toString.Append(":");
                    toString.Append(element.ItemType);
                    toString.Append(")");
                }

            }
            if (toString.Length > 0)
            {
                toString.Remove(0, 1);
            }
            return toString.ToString();
        }

        /// <summary>
        /// Members and Elements entries are skipped. Any element that follows an Index or Member
        /// element is hidden and clears the flag. For example, [Variable 10, Members 0, Member 3,
        /// Bit 5] gives "10.3".
        /// </summary>
        public override string ToString()
        {
            bool lastMemberItem = false;
            var toString = new StringBuilder();
           

            foreach (var element in this.ValueAccessKey.KeyElements)
            {
                switch (element.ItemType)
                {

                    case ItemTypeEnum.Members:
                        break;
                    case ItemTypeEnum.Elements:
                        break;
                    default:
                        if (lastMemberItem)
                        {
                            lastMemberItem = false;
                        }
                        else
                        {
                            toString.Append(".");
                            toString.Append(element.ItemId);
                        }
                        if (element.ItemType == ItemTypeEnum.Index || element.ItemType == ItemTypeEnum.Member)
                        {
                            lastMemberItem = true;
                        }
                        break;
                }

            }
            if (toString.Length > 0)
            {
                toString.Remove(0, 1);
            }
            return toString.ToString();
        }

        public override bool Equals(object obj)
        {
            // Any ReferenceIdentifier goes to the typed overload; other objects fall back to the
            // base comparison.
            ReferenceIdentifier identifier = obj as ReferenceIdentifier;
            if (identifier != null)
            {
                return this.Equals(identifier);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Equal only to the same subtype when both value keys are null, or both are non-null and
        /// equal, and the base parts also match.
        /// </summary>
        public override bool Equals(ReferenceIdentifier identifier2)
        {
            if (ReferenceEquals(this, identifier2))
                return true;

            if (!(identifier2 is IdedValueItemReferenceIdentifier))
                return false;

            var idedValueRefElement2 = identifier2 as IdedValueItemReferenceIdentifier;
            if (this.valueAccessKey != null)
            {
                if (idedValueRefElement2.ValueAccessKey != null)
                    return base.Equals(identifier2) && this.valueAccessKey.Equals(idedValueRefElement2.ValueAccessKey);
                else
                    return false;
            }
            else if (idedValueRefElement2.ValueAccessKey == null)
                return base.Equals(identifier2);
            else
                return false;
        }

        public override int GetHashCode()
        {
            // The value key is left out of the hash, so identifiers that differ only in value key
            // share a hash; this is consistent because equality also needs base equality.
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares only the value keys through EqualsWithoutLastBit and ignores the attribute key
        /// and base state; two null value keys count as equal.
        /// </summary>
        public override bool ValueAccessKeyEquals(DdItemReferenceIdentifier identifier2)
        {

            if (!(identifier2 is IdedValueItemReferenceIdentifier))
                return false;


            if (ReferenceEquals(this, identifier2))
                return true;

            var idedValueRefElement2 = identifier2 as IdedValueItemReferenceIdentifier;
            
            if (this.ValueAccessKey != null)
            {
                if (idedValueRefElement2.ValueAccessKey != null)
                    return this.ValueAccessKey.EqualsWithoutLastBit(idedValueRefElement2.ValueAccessKey);
                else
                    return false;
            }
            else if (idedValueRefElement2.ValueAccessKey == null)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Turns a Bit reference into a Variable one whose attribute and value keys are both the
        /// Bit-free value key. The original attribute key is dropped and the element objects are
        /// reused. Any other resolved type returns this same instance.
        /// </summary>
        public DdItemReferenceIdentifier RemoveBitReference()
        {
            if (ResolvedItemType == ItemTypeEnum.Bit)
            {
                List<ReferenceIdentifierElement> keyElements = new List<ReferenceIdentifierElement>();

                foreach (var keyElement in this.ValueAccessKey.KeyElements)
                {
                    if (keyElement.ItemType != ItemTypeEnum.Bit)
                        keyElements.Add(keyElement);
                }

                CompoundKey fixedValAccessKey = new CompoundKey(keyElements);

                return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, fixedValAccessKey, fixedValAccessKey);
            }
            return this;
        }
    }
}

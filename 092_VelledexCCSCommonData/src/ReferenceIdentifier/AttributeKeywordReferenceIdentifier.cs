/*
 * Represents a reference to an attribute keyword of a data-description item, built from a resolved
 * item type and a compound access key. The constructor accepts only a fixed set of item types and
 * needs a non-null key. Equality needs the same resolved item type, compared by the base class,
 * and an equal key, compared element by element in order. GetAttributeAccessKeyAsString renders
 * the key as text, and CreateSimpleRid builds the common two-element key from an item and a
 * keyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    public class AttributeKeywordReferenceIdentifier : DdItemReferenceIdentifier, IDdAttributeAccessIdentifier
    {
        /// <summary>
        /// Can only be set by the constructor, so after construction it holds the key that was
        /// checked there.
        /// </summary>
        public CompoundKey AttributeAccessKey { get; private set; }

        public AttributeKeywordReferenceIdentifier(ItemTypeEnum resolvedItemType, CompoundKey attributeAccessKey)
            : base(resolvedItemType)
        {
            // Any type outside the case list raises ArgumentException, even when a key is given;
            // for the listed types a null key raises ArgumentNullException.
            switch (resolvedItemType)
            {
                case ItemTypeEnum.Items:
                case ItemTypeEnum.Members:
                case ItemTypeEnum.Elements:
                case ItemTypeEnum.Enumerations:
                case ItemTypeEnum.MinMaxValues:
                case ItemTypeEnum.BitEnumerations:
                case ItemTypeEnum.PreReadActions:
                case ItemTypeEnum.PostReadActions:
                case ItemTypeEnum.PreWriteActions:
                case ItemTypeEnum.PostWriteActions:
                case ItemTypeEnum.PreEditActions:
                case ItemTypeEnum.PostEditActions:
                case ItemTypeEnum.RefreshActions:
                case ItemTypeEnum.InitActions:
                case ItemTypeEnum.ExitActions:
                case ItemTypeEnum.DataPointsXValues:
                case ItemTypeEnum.DataPointsYValues:
                case ItemTypeEnum.DisplayItems:
                case ItemTypeEnum.EditDisplay:
                case ItemTypeEnum.EditItems:
                case ItemTypeEnum.KeyPointsXValues:
                case ItemTypeEnum.KeyPointsYValues:
                case ItemTypeEnum.Link:
                case ItemTypeEnum.Vector:
                case ItemTypeEnum.Vectors:
                case ItemTypeEnum.XAxis:
                case ItemTypeEnum.YAxis:
                case ItemTypeEnum.WriteAsOneItems:
                case ItemTypeEnum.RelationDominantParameters:
                case ItemTypeEnum.RelationDependentParameters:
                    if (attributeAccessKey == null)
                    {
                        throw new ArgumentNullException("attributeAccessKey");
                    }                    
                    break;
                default:
                    throw new ArgumentException("Wrong resolved item type");
            }

            AttributeAccessKey = attributeAccessKey;
        }

        /// <summary>
        /// The result is true only if the other identifier is also of this class, passes the base
        /// check on ResolvedItemType, and has a key that CompoundKey.Equals matches position by
        /// position.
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

            if (!(identifier2 is AttributeKeywordReferenceIdentifier)) return false;

            var objRid2 = identifier2 as AttributeKeywordReferenceIdentifier;

            if (this.AttributeAccessKey == null)
            {
                return objRid2.AttributeAccessKey == null && base.Equals(identifier2);
            }

            if (objRid2.AttributeAccessKey == null || !base.Equals(identifier2))
            {
                return false;
            }

            return this.AttributeAccessKey.Equals(objRid2.AttributeAccessKey);
        }

        /// <summary>
        /// Combines the base hash, which already includes ResolvedItemType, with the key's hash, so
        /// identifiers that Equals treats as equal get the same hash whenever their key elements
        /// hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ this.AttributeAccessKey.GetHashCode();
        }

        /// <summary>
        /// Each element becomes ".(ItemId:ItemType)", and the first dot is then removed; for
        /// example, elements (5, Items) and (0, Members) give "(5:Items).(0:Members)", and an empty
        /// key gives an empty string.
        /// </summary>
        public string GetAttributeAccessKeyAsString()
        {
            var sb = new StringBuilder();
            foreach (var e in this.AttributeAccessKey.KeyElements)
            {
                sb.Append(".");
                sb.Append("(");
                sb.Append(e.ItemId);
                sb.Append(":");
                sb.Append(e.ItemType);
                sb.Append(")");
            }

            if (sb.Length > 0)
            {
                sb.Remove(0, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// For example, CreateSimpleRid(7, Items, Members) gives the key [(Items, 7), (Members, 0)]
        /// with resolved type Members. The keyword must be one of the constructor's accepted types,
        /// or ArgumentException is raised.
        /// </summary>
        public static AttributeKeywordReferenceIdentifier CreateSimpleRid(uint itemId, ItemTypeEnum itemType, ItemTypeEnum keyword)
        {
            var ak = new CompoundKey(new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(itemType, itemId),
                new ReferenceIdentifierElement(keyword, 0)
            });

            return new AttributeKeywordReferenceIdentifier(keyword, ak);
        }
    }
}

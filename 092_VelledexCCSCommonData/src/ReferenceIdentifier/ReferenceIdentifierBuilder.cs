/*
 * Builds reference identifiers for data-dictionary items by assembling ordered lists of
 * ReferenceIdentifierElement pairs (item type, id) into CompoundKey paths, then wrapping them in
 * value, non-value or attribute-keyword identifier objects. Most builders start from a parent
 * identifier and either copy its whole attribute access key or keep only its Block and BlockIndex
 * elements, then append new elements such as a container, Elements, Index and the item itself.
 * Whether a value or a non-value identifier is returned usually depends on whether the final
 * element is a Variable. Separate helpers derive value access keys from attribute keys by dropping
 * everything before the first Variable, ValueArray, List or Record element. The class holds no
 * instance state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    public class ReferenceIdentifierBuilder
    {
        /// <summary>
        /// Types accepted by IsValueType. Collection and CollectionAsMenu are absent, so a
        /// Collection element never starts the value part of a key in MakeValueAccessKey or
        /// MakeFullValueAccessKey.
        /// </summary>
        static readonly IEnumerable<ItemTypeEnum> collectionTypes = new List<ItemTypeEnum> {
            ItemTypeEnum.Variable,
            ItemTypeEnum.ValueArray,
            ItemTypeEnum.List,
            ItemTypeEnum.Record };

        /// <summary>
        /// Returns true only for the four types in collectionTypes, Variable included; the
        /// key-derivation methods use it to decide where copying of value elements begins.
        /// </summary>
        private bool IsValueType(ItemTypeEnum itemType)
        {
            return collectionTypes.Any(i => i == itemType);
        }

        /// <summary>
        /// Copies the parent's complete attribute access key and appends (itemType, 0) as a keyword
        /// element. ToList makes a new list, so the parent's key is not modified. For example,
        /// parent [Block 1, Record 7] with Members gives [Block 1, Record 7, Members 0]. Unlike
        /// most builders here, no Block/BlockIndex filtering is applied. A null parent is not
        /// checked and fails when its key is read.
        /// </summary>
        public AttributeKeywordReferenceIdentifier CreateAttributeKeywordReferenceIdentifier(
            IDdAttributeAccessIdentifier parentReferenceIdentifier,
            ItemTypeEnum itemType
            )
        {
            List<ReferenceIdentifierElement> accessElements = parentReferenceIdentifier.AttributeAccessKey.KeyElements.ToList();
            accessElements.Add(new ReferenceIdentifierElement(itemType, 0));
            CompoundKey accesssKey = new CompoundKey(accessElements);
            return new AttributeKeywordReferenceIdentifier(itemType, accesssKey);
        }

        /// <summary>
        /// Same as the overload above but starts from a bare CompoundKey instead of an identifier;
        /// the keyword element always carries id 0.
        /// </summary>
        public AttributeKeywordReferenceIdentifier CreateAttributeKeywordReferenceIdentifier(
                CompoundKey parentCompoundKey, 
                ItemTypeEnum keywordItemType)
        {
            List<ReferenceIdentifierElement> accessElements = parentCompoundKey.KeyElements.ToList();
            accessElements.Add(new ReferenceIdentifierElement(keywordItemType, 0));
            CompoundKey accesssKey = new CompoundKey(accessElements);
            return new AttributeKeywordReferenceIdentifier(keywordItemType, accesssKey);
        }

        /// <summary>
        /// Keeps only the parent's Block and BlockIndex elements, in their original order, then
        /// appends (type, itemId). The result is always a value identifier whose attribute and
        /// value keys are the same object, even when type is not Variable. The parent must be an
        /// IdedItemReferenceIdentifier; any other DdItemReferenceIdentifier makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public IdedValueItemReferenceIdentifier CreateValueAppendedReferenceIdentifier(DdItemReferenceIdentifier parentReferenceIdentifier, ItemTypeEnum type, uint itemId)
        {
            List<ReferenceIdentifierElement> itemAccessElements;
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            itemAccessElements = new List<ReferenceIdentifierElement>();
            IdedItemReferenceIdentifier rid = (IdedItemReferenceIdentifier)parentReferenceIdentifier;
            int parentElementCount = rid.AttributeAccessKey.KeyElements.Count();
            // This filter pass recurs throughout the class. Every element that is neither Block
            // nor BlockIndex is skipped, so [Block 1, BlockIndex 0, Record 7, Variable 9]
            // contributes [Block 1, BlockIndex 0].
            for (int j = 0; j < parentElementCount; j++)
            {
                ItemTypeEnum parentItemType = rid.AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                {
                    continue;
                }

                itemAccessElements.Add(rid.AttributeAccessKey.KeyElements.ElementAt(j));
            }


            itemAccessElements.Add(new ReferenceIdentifierElement(type, itemId));
            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            return new IdedValueItemReferenceIdentifier(type, itemAccessKey, itemAccessKey);
        }

        /// <summary>
        /// Appends (itemType, itemId) to a copy of parentKeyElements, or starts a one-element key
        /// when the list is null; the caller's list is not changed. Parent elements are kept
        /// unfiltered. Only Variable yields a value identifier, using the same key for attribute
        /// and value access; every other type yields a non-value identifier.
        /// </summary>
        public DdItemReferenceIdentifier CreateReferenceIdentifier(List<ReferenceIdentifierElement> parentKeyElements, ItemTypeEnum itemType, uint itemId)
        {
            List<ReferenceIdentifierElement> accessElements = parentKeyElements == null ? new List<ReferenceIdentifierElement>() : parentKeyElements.ToList();

            accessElements.Add(new ReferenceIdentifierElement(itemType, itemId));
            CompoundKey accessKey = new CompoundKey(accessElements);
            if (itemType == ItemTypeEnum.Variable)
            {
                return new IdedValueItemReferenceIdentifier(itemType, accessKey, accessKey);
            }

            return new IdedNonValueItemReferenceIdentifier(itemType, accessKey);
        }

        /// <summary>
        /// Builds the path to one element variable of an array or list: the parent's whole key
        /// followed by Elements 0, Index index and Variable variableId. For example, parent [Block
        /// 1, ValueArray 4] with index 2 and variableId 9 gives [Block 1, ValueArray 4, Elements 0,
        /// Index 2, Variable 9].
        /// </summary>
        public IdedValueItemReferenceIdentifier CreateIndexVariable(DdItemReferenceIdentifier parentReferenceIdentifier, uint index, uint variableId)
        {
            List<ReferenceIdentifierElement> accessElements;
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }

            // Only parents resolving to ValueArray or List are accepted; any other resolved type,
            // Record included, falls through to the generic Exception below. The cast assumes the
            // parent also implements IDdAttributeAccessIdentifier.
            if (parentReferenceIdentifier.ResolvedItemType == ItemTypeEnum.ValueArray || parentReferenceIdentifier.ResolvedItemType == ItemTypeEnum.List)
            {
                accessElements = ((IDdAttributeAccessIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ToList();
                accessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0));
                accessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Index, index));
                accessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Variable, variableId));
                CompoundKey accessKey = new CompoundKey(accessElements);
                return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, accessKey, accessKey);

            }

            throw new Exception("Failed to find reference element for Array or list");
        }

        /// <summary>
        /// Builds an element path under the parent's block: the Block/BlockIndex prefix, then List
        /// containerId, Elements 0, Index index and the item itself. The container element is
        /// always typed List, whatever the parent's type. Returns a value identifier with shared
        /// attribute and value keys; CreateNonValuedElementRid builds the same key for the
        /// non-value case.
        /// </summary>
        public IdedValueItemReferenceIdentifier CreateValuedElementRid(DdItemReferenceIdentifier parentReferenceIdentifier, uint index, ItemTypeEnum itemType, uint itemId, uint containerId)
        {
            List<ReferenceIdentifierElement> itemAccessElements;
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            itemAccessElements = new List<ReferenceIdentifierElement>();
            int parentElementCount = ((IDdAttributeAccessIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.Count();
            for (int j = 0; j < parentElementCount; j++)
            {
                ItemTypeEnum parentItemType = ((IDdAttributeAccessIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                {
                    continue;
                }

                itemAccessElements.Add(((IDdAttributeAccessIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j));
            }

            // These four elements mirror what CreateIndexVariable appends after the parent. Here
            // the container has to be added explicitly, because only the parent's block elements
            // were kept.
            itemAccessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.List, containerId));
            itemAccessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0));
            itemAccessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Index, index));
            itemAccessElements.Add(new ReferenceIdentifierElement(itemType, itemId));

            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            return new IdedValueItemReferenceIdentifier(itemType, itemAccessKey, itemAccessKey);
        }

        /// <summary>
        /// Takes the parent's Block/BlockIndex prefix and adds (itemType, itemId); Variable gives a
        /// value identifier, anything else a non-value one. There is no null check here: a null
        /// parent casts to null and fails with NullReferenceException when its key is read.
        /// </summary>
        public DdItemReferenceIdentifier CreateSimpleRid(DdItemReferenceIdentifier parentReferenceIdentifier, ItemTypeEnum itemType, uint itemId)
        {
            List<ReferenceIdentifierElement> itemAccessElements;
            itemAccessElements = new List<ReferenceIdentifierElement>();
            int parentElementCount = ((IdedItemReferenceIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.Count();
            for (int j = 0; j < parentElementCount; j++)
            {
                ItemTypeEnum parentItemType = ((IdedItemReferenceIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                {
                    continue;
                }
                itemAccessElements.Add(((IdedItemReferenceIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j));
            }
            itemAccessElements.Add(new ReferenceIdentifierElement(itemType, itemId));

            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            if (itemType == ItemTypeEnum.Variable)
            {
                return new IdedValueItemReferenceIdentifier(itemType, itemAccessKey, itemAccessKey);
            }

            return new IdedNonValueItemReferenceIdentifier(itemType, itemAccessKey);
        }

        /// <summary>
        /// Creates an identifier from just an id and a type through the identifiers' own (id, type)
        /// constructors; no key is assembled here.
        /// </summary>
        public DdItemReferenceIdentifier CreateSimpleRid(uint itemId, ItemTypeEnum itemType)
        {
            if (itemType == ItemTypeEnum.Variable)
            {
                return new IdedValueItemReferenceIdentifier(itemId, itemType);
            }

            return new IdedNonValueItemReferenceIdentifier(itemId, itemType);
        }

        /// <summary>
        /// Wraps a ready-made access key unchanged, using the same Variable rule as the other
        /// CreateSimpleRid overloads.
        /// </summary>
        public DdItemReferenceIdentifier CreateSimpleRid(ItemTypeEnum itemType, CompoundKey accessKey)
        {
            if (itemType == ItemTypeEnum.Variable)
            {
                return new IdedValueItemReferenceIdentifier(itemType, accessKey, accessKey);
            }

            return new IdedNonValueItemReferenceIdentifier(itemType, accessKey);
        }

        /// <summary>
        /// Like the itemId overload, keeps only the parent's Block/BlockIndex elements, but then
        /// appends every element of attributeAccessKey rather than a single element. It returns a
        /// value identifier of the given type. For example, parent [Block 1, BlockIndex 0,
        /// Collection 5] and key [Record 7, Variable 9] give [Block 1, BlockIndex 0, Record 7,
        /// Variable 9].
        /// </summary>
        public IdedValueItemReferenceIdentifier CreateValueAppendedReferenceIdentifier(DdItemReferenceIdentifier parentReferenceIdentifier, ItemTypeEnum type, CompoundKey attributeAccessKey)
        {
            List<ReferenceIdentifierElement> itemAccessElements;
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }

            itemAccessElements = new List<ReferenceIdentifierElement>();
            IdedItemReferenceIdentifier rid = (IdedItemReferenceIdentifier)parentReferenceIdentifier;
            int parentElementCount = rid.AttributeAccessKey.KeyElements.Count();
            for (int j = 0; j < parentElementCount; j++)
            {
                ItemTypeEnum parentItemType = rid.AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                {
                    continue;
                }

                itemAccessElements.Add(rid.AttributeAccessKey.KeyElements.ElementAt(j));
            }

            itemAccessElements.AddRange(new List<ReferenceIdentifierElement>(attributeAccessKey.KeyElements));
            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            return new IdedValueItemReferenceIdentifier(type, itemAccessKey, itemAccessKey);
        }

        /// <summary>
        /// Dispatches on the type of the last element of appendedKey. Members and Elements produce
        /// a keyword identifier on top of the parent, ignoring the rest of appendedKey and the
        /// index. The value and container types fall through to build an indexed child path. Any
        /// other type throws ArgumentException, and an empty appendedKey makes Last() throw
        /// InvalidOperationException.
        /// </summary>
        public DdItemReferenceIdentifier CreateAppendedDdItemReferenceIdentifier(
                DdItemReferenceIdentifier parentReferenceIdentifier, 
                CompoundKey appendedKey,
                uint index)
        {
            IDdAttributeAccessIdentifier parent = (IDdAttributeAccessIdentifier)parentReferenceIdentifier;
            ItemTypeEnum appendedType = appendedKey.KeyElements.Last().ItemType;

            switch (appendedType)
            {
                case ItemTypeEnum.Variable:
                case ItemTypeEnum.Record:
                case ItemTypeEnum.ValueArray:
                case ItemTypeEnum.List:
                case ItemTypeEnum.Collection:
                    break;

                case ItemTypeEnum.Members:
                case ItemTypeEnum.Elements:
                    return CreateAttributeKeywordReferenceIdentifier(parent, appendedType);

                default:
                    throw new ArgumentException(String.Format("Unsopported DD item type detected {0}", appendedType));
            }

            ItemTypeEnum parentResolvedType = parentReferenceIdentifier.ResolvedItemType;
            ItemTypeEnum indexType = ItemTypeEnum.Index;

            // Under an Elements parent the index is decremented before it is stored, so an index
            // of 3 becomes Index 2 in the key.
            if (parentResolvedType == ItemTypeEnum.Elements)
            {
                --index;
            }
            else if (parentResolvedType == ItemTypeEnum.Members)
            {
                // Under a Members parent, the index element is typed Member instead of Index only
                // when the parent's key ends in a Collection element; otherwise it stays Index.
                int parentElementCount = parent.AttributeAccessKey.KeyElements.Count();
                if (parent.AttributeAccessKey.KeyElements.ElementAt(parentElementCount - 1).ItemType == ItemTypeEnum.Collection)
                {
                    indexType = ItemTypeEnum.Member;
                }
            }

            // Delegates to the overload below, which keeps the parent's full key rather than only
            // its block elements.
            return CreateValueAppendedReferenceIdentifier(parentReferenceIdentifier, indexType, index, appendedKey);
        }

        /// <summary>
        /// Concatenates the parent's full attribute key with all of child's elements, typed by
        /// child's last element. It always returns a non-value identifier, even if that last
        /// element is a Variable. The parent must implement IDdAttributeAccessIdentifier, or the
        /// cast throws.
        /// </summary>
        public DdItemReferenceIdentifier CreateNonValueAppendedReferenceIdentifier(ReferenceIdentifier parentReferenceIdentifier, CompoundKey child)
        {
            List<ReferenceIdentifierElement> itemAccessKey = new List<ReferenceIdentifierElement>();
            IDdAttributeAccessIdentifier parent = (IDdAttributeAccessIdentifier)parentReferenceIdentifier;
            itemAccessKey.AddRange(parent.AttributeAccessKey.KeyElements);
            itemAccessKey.AddRange(child.KeyElements);
            ItemTypeEnum type = child.KeyElements.Last().ItemType;
            CompoundKey accKey = new CompoundKey(itemAccessKey);
            return new IdedNonValueItemReferenceIdentifier(type, accKey);
        }

        /// <summary>
        /// Builds the full parent key, then (indexType, index), then child's elements. The parent
        /// key is included only when the parent exposes one; otherwise the key starts empty. For
        /// example, parent [Block 1, List 4, Elements 0], Index 2 and child [Variable 9] give
        /// [Block 1, List 4, Elements 0, Index 2, Variable 9] as a value identifier. Any last type
        /// other than Variable gives a non-value identifier.
        /// </summary>
        public DdItemReferenceIdentifier CreateValueAppendedReferenceIdentifier(ReferenceIdentifier parentReferenceIdentifier, ItemTypeEnum indexType, uint index, CompoundKey child)
        {
            List<ReferenceIdentifierElement> itemAccessKey = new List<ReferenceIdentifierElement>();
            if (parentReferenceIdentifier is IDdAttributeAccessIdentifier)
            {
                IDdAttributeAccessIdentifier parent = (IDdAttributeAccessIdentifier)parentReferenceIdentifier;
                itemAccessKey.AddRange(parent.AttributeAccessKey.KeyElements);
            }

            itemAccessKey.Add(new ReferenceIdentifierElement(indexType, index));
            itemAccessKey.AddRange(child.KeyElements);
            ItemTypeEnum type = child.KeyElements.Last().ItemType;
            CompoundKey accKey = new CompoundKey(itemAccessKey);
            if (type != ItemTypeEnum.Variable)
            {
                return new IdedNonValueItemReferenceIdentifier(type, accKey);
            }

            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, accKey, accKey);
        }

        /// <summary>
        /// Builds the parent's block prefix, the keyword identifier's entire key, Index index and
        /// then varKey. The result is always a Variable value identifier, whatever varKey's last
        /// type is. The prefix is added only for DdItemReferenceIdentifier parents, and those must
        /// also be IdedItemReferenceIdentifier for the cast to succeed.
        /// </summary>
        public IdedValueItemReferenceIdentifier CreateValueAppendedReferenceIdentifier(ReferenceIdentifier parentReferenceIdentifier, AttributeKeywordReferenceIdentifier keyword, uint index, CompoundKey varKey)
        {
            List<ReferenceIdentifierElement> itemAccessKey = new List<ReferenceIdentifierElement>();
            if (parentReferenceIdentifier is DdItemReferenceIdentifier)
            {
                var DDRefId = (IdedItemReferenceIdentifier)parentReferenceIdentifier;
                int parentElementCount = DDRefId.AttributeAccessKey.KeyElements.Count();
                for (int j = 0; j < parentElementCount; j++)
                {
                    ItemTypeEnum parentItemType = DDRefId.AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                    if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                    {
                        continue;
                    }
                    itemAccessKey.Add(DDRefId.AttributeAccessKey.KeyElements.ElementAt(j));
                }
            }

            // The keyword's key is copied whole, so any block elements it already holds appear
            // again after the parent's prefix.
            itemAccessKey.AddRange(new List<ReferenceIdentifierElement>(keyword.AttributeAccessKey.KeyElements));
            itemAccessKey.Add(new ReferenceIdentifierElement(ItemTypeEnum.Index, index));
            itemAccessKey.AddRange(varKey.KeyElements);
            CompoundKey accKey = new CompoundKey(itemAccessKey);
            return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, accKey, accKey);
        }

        /// <summary>
        /// Appends (itemType, itemId) to the parent's whole attribute key, with no filtering, and
        /// returns a value identifier whose attribute and value keys are the same. Both parent
        /// kinds give the same result; a parent that is neither kind returns null instead of
        /// throwing.
        /// </summary>
        public IdedValueItemReferenceIdentifier MakeFullValueReferenceIdentifier(DdItemReferenceIdentifier parentReferenceIdentifier, ItemTypeEnum itemType, uint itemId)
        {
            // The as-casts run before the null check; both give null for a null parent, so the
            // explicit throw below still handles that case.
            IdedValueItemReferenceIdentifier valueId = parentReferenceIdentifier as IdedValueItemReferenceIdentifier;
            IdedNonValueItemReferenceIdentifier nonValueId = parentReferenceIdentifier as IdedNonValueItemReferenceIdentifier;

            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            else if (valueId != null)
            {
                CompoundKey akey = new CompoundKey(new List<ReferenceIdentifierElement>(valueId.AttributeAccessKey.KeyElements)
                {
                    new ReferenceIdentifierElement(itemType, itemId)
                });

                return (new IdedValueItemReferenceIdentifier(itemType, akey, akey));
            }
            else if (nonValueId != null)
            {
                CompoundKey accKey = new CompoundKey(new List<ReferenceIdentifierElement>(
                    nonValueId.AttributeAccessKey.KeyElements)
                {
                    new ReferenceIdentifierElement(
                        itemType, itemId)
                });

                return new IdedValueItemReferenceIdentifier(itemType, accKey, accKey);

            }

            return null;
        }

        /// <summary>
        /// Pass-through that lets the caller supply different attribute and value keys, which the
        /// other builders here never do.
        /// </summary>
        public IdedValueItemReferenceIdentifier MakeFullValueReferenceIdentifier(
                ItemTypeEnum itemType, 
                CompoundKey attributeAccessKey, 
                CompoundKey valueAccessKey)
        {
            return new IdedValueItemReferenceIdentifier(itemType, attributeAccessKey, valueAccessKey);
        }

        /// <summary>
        /// Non-value counterpart of MakeFullValueReferenceIdentifier: it does the same unfiltered
        /// append and returns null for unknown parent kinds.
        /// </summary>
        public IdedNonValueItemReferenceIdentifier MakeFullNonValueReferenceIdentifier(
                DdItemReferenceIdentifier parentReferenceIdentifier, 
                ItemTypeEnum itemType, 
                uint itemId)
        {
            IdedValueItemReferenceIdentifier valueId = parentReferenceIdentifier as IdedValueItemReferenceIdentifier;
            IdedNonValueItemReferenceIdentifier nonValueId = parentReferenceIdentifier as IdedNonValueItemReferenceIdentifier;

            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            else if (valueId != null)
            {
                CompoundKey akey = new CompoundKey(new List<ReferenceIdentifierElement>(valueId.AttributeAccessKey.KeyElements)
                {
                    new ReferenceIdentifierElement(itemType, itemId)
                });

                return new IdedNonValueItemReferenceIdentifier(itemType, akey);
            }
            else if (nonValueId != null)
            {
                CompoundKey accKey = new CompoundKey(new List<ReferenceIdentifierElement>(nonValueId.AttributeAccessKey.KeyElements)
                {
                    new ReferenceIdentifierElement(itemType, itemId)
                });

                return new IdedNonValueItemReferenceIdentifier(itemType, accKey);

            }

            return null;
        }

        /// <summary>
        /// Pass-through constructor wrapper; the key is used as given.
        /// </summary>
        public IdedNonValueItemReferenceIdentifier MakeFullNonValueReferenceIdentifier(
                ItemTypeEnum itemType, 
                CompoundKey attributeAccessKey)
        {
            return new IdedNonValueItemReferenceIdentifier(itemType, attributeAccessKey);
        }

        /// <summary>
        /// Takes the parent's Block/BlockIndex prefix and adds (type, itemId), returning a
        /// non-value identifier. A parent that does not implement IDdAttributeAccessIdentifier
        /// contributes nothing and leaves a one-element key, but a null parent still throws.
        /// </summary>
        public IdedNonValueItemReferenceIdentifier CreateNonValueAppendedReferenceIdentifier(
                ReferenceIdentifier parentReferenceIdentifier, 
                ItemTypeEnum type, 
                uint itemId)
        {
            List<ReferenceIdentifierElement> itemAccessElements;
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }

            itemAccessElements = new List<ReferenceIdentifierElement>();
            if (parentReferenceIdentifier is IDdAttributeAccessIdentifier)
            {
                IDdAttributeAccessIdentifier rid = (IDdAttributeAccessIdentifier)parentReferenceIdentifier;
                foreach (ReferenceIdentifierElement refElem in rid.AttributeAccessKey.KeyElements)
                {
                    ItemTypeEnum parentItemType = refElem.ItemType;
                    if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                    {
                        continue;
                    }
                    itemAccessElements.Add(refElem);
                }
            }

            itemAccessElements.Add(new ReferenceIdentifierElement(type, itemId));

            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            return new IdedNonValueItemReferenceIdentifier(type, itemAccessKey);
        }

        /// <summary>
        /// Builds the same key as CreateValuedElementRid: block prefix, List containerId, Elements
        /// 0, Index index, then the item. Only the returned identifier differs, being non-value.
        /// </summary>
        public IdedNonValueItemReferenceIdentifier CreateNonValuedElementRid(DdItemReferenceIdentifier parentReferenceIdentifier, uint index, ItemTypeEnum itemType, uint itemId, uint containerId)
        {
            List<ReferenceIdentifierElement> itemAccessElements;
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            itemAccessElements = new List<ReferenceIdentifierElement>();
            int parentElementCount = ((IDdAttributeAccessIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.Count();
            for (int j = 0; j < parentElementCount; j++)
            {
                ItemTypeEnum parentItemType = ((IDdAttributeAccessIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                {
                    continue;
                }

                itemAccessElements.Add(((IDdAttributeAccessIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j));
            }

            itemAccessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.List, containerId));
            itemAccessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Elements, 0));
            itemAccessElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Index, index));
            itemAccessElements.Add(new ReferenceIdentifierElement(itemType, itemId));

            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            return new IdedNonValueItemReferenceIdentifier(itemType, itemAccessKey);
        }

        /// <summary>
        /// Root-level identifier whose key is the single element (itemType, itemId).
        /// </summary>
        public IdedNonValueItemReferenceIdentifier CreateNonValueItemReferenceIdentifier(ItemTypeEnum itemType, uint itemId)
        {
            List<ReferenceIdentifierElement> itemAccessElements = new List<ReferenceIdentifierElement>
            {
                new ReferenceIdentifierElement(itemType, itemId)
            };

            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            return new IdedNonValueItemReferenceIdentifier(itemType, itemAccessKey);
        }

        /// <summary>
        /// Builds the parent's block prefix, then the item, then (keyword, 0). The result is typed
        /// by the keyword, not the item. For example, parent [Block 1, BlockIndex 0, Record 7],
        /// Record 8 and Members give [Block 1, BlockIndex 0, Record 8, Members 0]. The parent must
        /// be an IdedItemReferenceIdentifier.
        /// </summary>
        public AttributeKeywordReferenceIdentifier CreateSimpleRid(DdItemReferenceIdentifier parentReferenceIdentifier, ItemTypeEnum itemType, uint itemId, ItemTypeEnum keyword)
        {
            List<ReferenceIdentifierElement> itemAccessElements = new List<ReferenceIdentifierElement>();
            int parentElementCount = ((IdedItemReferenceIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.Count();
            for (int j = 0; j < parentElementCount; j++)
            {
                ItemTypeEnum parentItemType = ((IdedItemReferenceIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                {
                    continue;
                }
                itemAccessElements.Add(((IdedItemReferenceIdentifier)parentReferenceIdentifier).AttributeAccessKey.KeyElements.ElementAt(j));
            }
            itemAccessElements.Add(new ReferenceIdentifierElement(itemType, itemId));
            itemAccessElements.Add(new ReferenceIdentifierElement(keyword, 0));
            CompoundKey itemAccessKey = new CompoundKey(itemAccessElements);
            return new AttributeKeywordReferenceIdentifier(keyword, itemAccessKey);
        }

        /// <summary>
        /// Reduces an identifier to the block it belongs to by keeping only its Block and
        /// BlockIndex elements. The result is typed BlockIndex even when no such element exists, in
        /// which case its key is empty.
        /// </summary>
        public IdedNonValueItemReferenceIdentifier RetrieveBlockRefId(IdedItemReferenceIdentifier parentReferenceIdentifier)
        {
            List<ReferenceIdentifierElement> itemAccessElements;
            if (parentReferenceIdentifier == null)
            {
                throw new ArgumentNullException("parentReferenceIdentifier");
            }
            itemAccessElements = new List<ReferenceIdentifierElement>();
            int parentElementCount = parentReferenceIdentifier.AttributeAccessKey.KeyElements.Count();
            for (int j = 0; j < parentElementCount; j++)
            {
                ItemTypeEnum parentItemType = parentReferenceIdentifier.AttributeAccessKey.KeyElements.ElementAt(j).ItemType;
                if (parentItemType != ItemTypeEnum.Block && parentItemType != ItemTypeEnum.BlockIndex)
                {
                    continue;
                }

                itemAccessElements.Add(parentReferenceIdentifier.AttributeAccessKey.KeyElements.ElementAt(j));
            }

            return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.BlockIndex, new CompoundKey(itemAccessElements));
        }

        /// <summary>
        /// Derives a value access key from an attribute access key. Block and BlockIndex elements
        /// are always kept. Other elements are dropped until the first one IsValueType accepts,
        /// after ValueArrayAsMenu, ListAsMenu and RecordAsMenu are mapped to their plain types;
        /// from then on every element is kept, with all four AsMenu types mapped. Example: [Block
        /// 1, BlockIndex 0, Collection 5, Members 0, RecordAsMenu 7, Variable 9] gives [Block 1,
        /// BlockIndex 0, Record 7, Variable 9].
        /// </summary>
        public CompoundKey MakeValueAccessKey(CompoundKey attributeAccessKey)
        {
            List<ReferenceIdentifierElement> elements = new List<ReferenceIdentifierElement>();
            // Once set to true this flag is never cleared, so everything after the first
            // value-type element is copied.
            bool includeParent = false;

            foreach (ReferenceIdentifierElement element in attributeAccessKey.KeyElements)
            {
                if (element.ItemType == ItemTypeEnum.Block || element.ItemType == ItemTypeEnum.BlockIndex)
                {
                    elements.Add(element);
                }
                else if (includeParent)
                {
                    switch (element.ItemType)
                    {
                        // CollectionAsMenu is mapped only in this branch. Before the first value
                        // element it is left as is and, not being a value type, is dropped.
                        case ItemTypeEnum.CollectionAsMenu:
                            elements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Collection, element.ItemId));
                            break;

                        case ItemTypeEnum.RecordAsMenu:
                            elements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Record, element.ItemId));
                            break;

                        case ItemTypeEnum.ValueArrayAsMenu:
                            elements.Add(new ReferenceIdentifierElement(ItemTypeEnum.ValueArray, element.ItemId));
                            break;

                        case ItemTypeEnum.ListAsMenu:
                            elements.Add(new ReferenceIdentifierElement(ItemTypeEnum.List, element.ItemId));
                            break;

                        default:
                            elements.Add(element);
                            break;
                    }
                }
                else
                {
                    ReferenceIdentifierElement parentElement = element;
                    switch (element.ItemType)
                    {
                        case ItemTypeEnum.ValueArrayAsMenu:
                            parentElement = new ReferenceIdentifierElement(ItemTypeEnum.ValueArray, parentElement.ItemId);
                            break;

                        case ItemTypeEnum.ListAsMenu:
                            parentElement = new ReferenceIdentifierElement(ItemTypeEnum.List, parentElement.ItemId);
                            break;

                        case ItemTypeEnum.RecordAsMenu:
                            parentElement = new ReferenceIdentifierElement(ItemTypeEnum.Record, parentElement.ItemId);
                            break;
                    }

                    includeParent = IsValueType(parentElement.ItemType);
                    if (includeParent)
                    {
                        elements.Add(parentElement);
                    }
                }
            }
            return new CompoundKey(elements);
        }

        /// <summary>
        /// Joins the parent's block prefix with the value part of attributeAccessKey. The prefix
        /// stops at the parent's first BlockIndex. From attributeAccessKey, elements before the
        /// first Variable, ValueArray, List or Record are dropped, Block elements included, and no
        /// AsMenu mapping is done. For example, parent [Block 1, BlockIndex 0, Block 2] and key
        /// [Collection 5, Record 7, Variable 9] give [Block 1, BlockIndex 0, Record 7, Variable 9].
        /// </summary>
        public CompoundKey MakeFullValueAccessKey(ReferenceIdentifier parentIdentifier, CompoundKey attributeAccessKey)
        {
            List<ReferenceIdentifierElement> elements = new List<ReferenceIdentifierElement>();
            bool includeParent = false;

            // Parents that are not IdedItemReferenceIdentifier contribute no prefix.
            if (parentIdentifier is IdedItemReferenceIdentifier)
            {
                foreach (ReferenceIdentifierElement element in ((IdedItemReferenceIdentifier)parentIdentifier).AttributeAccessKey.KeyElements)
                {
                    if (element.ItemType == ItemTypeEnum.Block || element.ItemType == ItemTypeEnum.BlockIndex)
                    {
                        elements.Add(element);
                        if (element.ItemType == ItemTypeEnum.BlockIndex)
                        {
                            break;
                        }
                    }
                }
            }

            includeParent = false;
            foreach (ReferenceIdentifierElement element in attributeAccessKey.KeyElements)
            {
                if (includeParent)
                {
                    elements.Add(element);
                }
                else
                {
                    includeParent = IsValueType(element.ItemType);
                    if (includeParent)
                    {
                        elements.Add(element);
                    }
                }
            }

            return new CompoundKey(elements);
        }

        /// <summary>
        /// Uses the same parent prefix as MakeFullValueAccessKey, followed by the whole of
        /// attributeAccessKey with nothing dropped or mapped.
        /// </summary>
        public CompoundKey MakeFullAttributeAccessKey(ReferenceIdentifier parentIdentifier, CompoundKey attributeAccessKey)
        {
            List<ReferenceIdentifierElement> elements = new List<ReferenceIdentifierElement>();

            if (parentIdentifier is IdedItemReferenceIdentifier)
            {
                foreach (ReferenceIdentifierElement element in ((IdedItemReferenceIdentifier)parentIdentifier).AttributeAccessKey.KeyElements)
                {
                    if (element.ItemType == ItemTypeEnum.Block || element.ItemType == ItemTypeEnum.BlockIndex)
                    {
                        elements.Add(element);
                        if (element.ItemType == ItemTypeEnum.BlockIndex)
                        {
                            break;
                        }
                    }
                }
            }

            elements.AddRange(attributeAccessKey.KeyElements);

            return new CompoundKey(elements);
        }

        /// <summary>
        /// Finds the identifier of the whole ValueArray or Record that contains refId. If refId
        /// itself resolves to one of those types, it is returned unchanged. Otherwise, for value
        /// identifiers, the value key is scanned for the first Record or ValueArray, and a
        /// non-value identifier is built from the key prefix ending at that element. List is not
        /// treated as a whole parameter here.
        /// </summary>
        public bool TryMakeWholeParameterRfId(IdedItemReferenceIdentifier refId, out IdedItemReferenceIdentifier newRefId)
        {
            ItemTypeEnum parentItemType = refId.ResolvedItemType;
            switch (parentItemType)
            {
                case ItemTypeEnum.ValueArray:
                case ItemTypeEnum.Record:
                    newRefId = refId;
                    return true;
            }

            var valueId = refId as IdedValueItemReferenceIdentifier;
            if (valueId != null)
            {
                var valueAccessKey = valueId.ValueAccessKey.KeyElements.ToList();
                int index = 0;

                // index counts elements up to and including current, so GetRange(0, index) keeps
                // the matched element. For example, [Block 1, BlockIndex 0, Record 7, Variable 9]
                // stops at Record 7 with index 3 and yields [Block 1, BlockIndex 0, Record 7].
                foreach (ReferenceIdentifierElement current in valueAccessKey)
                {
                    index++;
                    switch (current.ItemType)
                    {
                        case ItemTypeEnum.Record:
                        case ItemTypeEnum.ValueArray:
                            newRefId = new IdedNonValueItemReferenceIdentifier(current.ItemType, new CompoundKey(valueAccessKey.GetRange(0, index)));
                            return true;
                    }
                }
            }

            // Non-value identifiers that do not resolve to ValueArray or Record, and value keys
            // without such an element, end here with a null result.
            newRefId = null;
            return false;
        }
    }
}

/*
 * Base for the per-type item providers: each subclass fixes its item type through SetItemType in
 * its constructor and implements item creation and reference-identifier creation. BuildCompoundKey
 * is the shared step that merges a child attribute-access key and a parent identifier into one
 * compound key, parent path first, then child elements. When the parent path holds a block_b
 * element and the child key ends in a Block, Record, VariableList or parameterList element, that
 * last element is rewritten as the matching instance type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

public abstract class DdItemProvider : IDdItemProvider
{
    /// <summary>
    /// Set only through SetItemType; it keeps the enum's default value until a subclass constructor
    /// calls it.
    /// </summary>
    private ItemTypeEnum itemType;

    public abstract DdItem CreateDdItem(EddServiceReference eddServiceReference);

    public abstract DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
        CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier);

    public ItemTypeEnum ItemType
    {
        get
        {
            return this.itemType;
        }
    }

    protected void SetItemType(ItemTypeEnum itemType)
    {
        this.itemType = itemType;
    }

    protected CompoundKey BuildCompoundKey(CompoundKey childAttributeAccessKey,
                                           ReferenceIdentifier parentReferenceIdentifier)
    {
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }

        var newCompoundKeyList = new List<ReferenceIdentifierElement>();
        // Only parents exposing an attribute-access key add a prefix; any other parent leaves the
        // result starting with the child elements alone.
        if (parentReferenceIdentifier is IDdAttributeAccessIdentifier)
        {
            var attributeAccessIdentifier = parentReferenceIdentifier as IDdAttributeAccessIdentifier;
            if (attributeAccessIdentifier.AttributeAccessKey.KeyElements.Any())
            {
                newCompoundKeyList.AddRange(attributeAccessIdentifier.AttributeAccessKey.KeyElements);
            }
        }

        // Copied to a list so elements can be removed without altering the caller's key.
        var childKeyElements = childAttributeAccessKey.KeyElements.ToList();
        // An empty child key yields just the parent prefix.
        if (!childKeyElements.Any())
        {
            return new CompoundKey(newCompoundKeyList);
        }

        // Child elements of type block_a_local or block_b_local that already appear in the parent
        // prefix are dropped so they are not repeated; Remove deletes only the first equal
        // element.
        foreach (var referenceIdentifierElement in newCompoundKeyList)
        {
            if ((referenceIdentifierElement.ItemType == ItemTypeEnum.block_a_local
                 || referenceIdentifierElement.ItemType == ItemTypeEnum.block_b_local)
                && childKeyElements.Contains(referenceIdentifierElement))
            {
                childKeyElements.Remove(referenceIdentifierElement);
            }
        }

        // Example: prefix [block_b, P] and child [C, Block B1] give [block_b, P, C, block_instance
        // with B1's id]. The branches are tested in order and only the first match applies; the
        // type checks look at the original child key, not the trimmed list.
        if (this.Contains(newCompoundKeyList) && this.ContainsBlock(childAttributeAccessKey))
        {
            newCompoundKeyList.AddRange(
                childKeyElements.GetRange(
                    0, childKeyElements.Count() - 1));
            newCompoundKeyList.Add(
                new ReferenceIdentifierElement(
                    ItemTypeEnum.block_instance,
                    childKeyElements.Last().ItemId));
        }
        else if (this.Contains(newCompoundKeyList) && this.ContainsRecord(childAttributeAccessKey))
        {
            newCompoundKeyList.AddRange(
                childKeyElements.GetRange(
                    0, childKeyElements.Count() - 1));
            newCompoundKeyList.Add(
                new ReferenceIdentifierElement(
                    ItemTypeEnum.record_instance,
                    childKeyElements.Last().ItemId));
        }
        else if (this.Contains(newCompoundKeyList) && this.ContainsVarlist(childAttributeAccessKey))
        {
            newCompoundKeyList.AddRange(
                childKeyElements.GetRange(
                    0, childKeyElements.Count() - 1));
            newCompoundKeyList.Add(
                new ReferenceIdentifierElement(
                    ItemTypeEnum.var_list_instance,
                    childKeyElements.Last().ItemId));
        }
        else if (this.Contains(newCompoundKeyList) && this.ContainsParameterList(childAttributeAccessKey))
        {
            newCompoundKeyList.AddRange(
                childKeyElements.GetRange(
                    0, childKeyElements.Count() - 1));
            newCompoundKeyList.Add(
                new ReferenceIdentifierElement(
                    ItemTypeEnum.parameterList_instance,
                    childKeyElements.Last().ItemId));
        }
        else
        {
            // With no block_b element in the prefix, or another last child type, child elements
            // are appended unchanged.
            newCompoundKeyList.AddRange(childKeyElements);
        }

        return new CompoundKey(newCompoundKeyList);
    }

    private bool Contains(IEnumerable<ReferenceIdentifierElement> compoundKeyList)
    {
        // True when any element has type block_b; applied only to the parent prefix.
        return compoundKeyList.Any(referenceIdentifierElement => referenceIdentifierElement.ItemType == ItemTypeEnum.block_b);
    }

    private bool ContainsBlock(CompoundKey cmp)
    {
        // True only for a non-empty key whose last element is a Block; the three helpers below run
        // the same test for Record, VariableList and parameterList.
        if (cmp.KeyElements.Count() >= 1)
        {
            return cmp.KeyElements.Last().ItemType == ItemTypeEnum.Block;
        }

        return false;
    }

    private bool ContainsRecord(CompoundKey cmp)
    {
        if (cmp.KeyElements.Count() >= 1)
        {
            return cmp.KeyElements.Last().ItemType == ItemTypeEnum.Record;
        }

        return false;
    }

    private bool ContainsVarlist(CompoundKey cmp)
    {
        if (cmp.KeyElements.Count() >= 1)
        {
            return cmp.KeyElements.Last().ItemType == ItemTypeEnum.VariableList;
        }

        return false;
    }

    private bool ContainsParameterList(CompoundKey cmp)
    {
        if (cmp.KeyElements.Count() >= 1)
        {
            return cmp.KeyElements.Last().ItemType == ItemTypeEnum.parameterList;
        }

        return false;
    }
}

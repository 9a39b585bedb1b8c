using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;
using System.Collections.Generic;

/// <summary>
/// Resolves the structure information of a Variable
/// </summary>
public interface IVariableItemTypeResolver
{
    /// <summary>
    /// Gets item type of a Variable by attribute keyword
    /// </summary>
    /// <param name="attributeKeyword">The attributekeyword of that variable</param>
    ItemTypeEnum GetItemTypeByAttributeKeyword(AttributeKeyword attributeKeyword);

    /// <summary>
    /// Get Attribute Keyword of a Variable by item type
    /// </summary>
    /// <param name="itemType">The item type of that variable</param>
    AttributeKeyword GetAttributeKeywordByItemType(ItemTypeEnum itemType);

    /// <summary>
    /// Determines if the variable is of List Elements type.
    /// </summary>
    /// <param name="ddItemReferenceIdentifier">The reference identifier of the member.</param>
    bool IsListElements(DdItemReferenceIdentifier ddItemReferenceIdentifier);

    /// <summary>
    /// Determines if the variable is the member of a ValueArray or not.
    /// </summary>
    /// <param name="ddItemReferenceIdentifier">The reference identifier of the member.</param>
    bool IsValueArrayElements(DdItemReferenceIdentifier ddItemReferenceIdentifier);

    /// <summary>
    /// Determines if the variable is the member of a GridVector or not.
    /// </summary>
    /// <param name="ddItemReferenceIdentifier">The reference identifier of the member.</param>
    bool IsGridVectors(DdItemReferenceIdentifier ddItemReferenceIdentifier);
    /// <summary>
    /// Determines if the variable is the member of a Record or not.
    /// </summary>
    /// <param name="ddItemReferenceIdentifier">The reference identifier of the member.</param>
    bool IsRecordMembers(DdItemReferenceIdentifier ddItemReferenceIdentifier);

    /// <summary>
    /// Determines whether the referenced item is a variable refresh action.
    /// </summary>
    bool IsVariableRefreshAction(DdItemReferenceIdentifier ddItemReferenceIdentifier);
}

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Linq;

/// <summary>
/// The reference array index verifier.
/// </summary>
public class ReferenceArrayIndexVerifier
{
    /// <summary>
    /// Determine if a given element index is valid for the given array 
    /// based on the DD for the device.
    /// </summary>
    /// <param name="eddService">
    /// IEddService implementation for the DD interaction
    /// </param>
    /// <param name="arrayId">
    /// id of the array to get the deviceServices
    /// </param>
    /// <param name="elementIndex">
    /// id of the element in the array to get the deviceServices
    /// </param>
    /// <param name="context">
    /// caller context
    /// </param>
    public void VerifyIndex(IEddService eddService, uint arrayId, uint elementIndex, CallHandleContext context)
    {
        var success = false;

        // The attribute element with id 0 is appended to the array key so that GetChildren is
        // asked for the attribute children of this reference array.
        var itemReferenceIdentifier = new ReferenceIdentifierElement(ItemTypeEnum.ReferenceArray, arrayId);
        var attrReferenceIdentifier = new ReferenceIdentifierElement(ItemTypeEnum.Attribute, 0);
        var compoundKey = new CompoundKey(new[] { itemReferenceIdentifier, attrReferenceIdentifier });

        var itemId = new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Attribute, compoundKey);
        var childrenReferences = eddService.GetChildren(new EddChildrenSpecifier(itemId, context));

        // An index is valid only if some child's attribute feature value equals it exactly, so
        // sparse element numbers such as 1, 5 and 9 accept 5 but reject 2. With no children every
        // index fails.
        if (childrenReferences.Select(childReference => childReference.LookUpFeature(FeatureType.Index)).Any(feature => Convert.ToUInt32(feature.Value) == elementIndex))
        {
            success = true;
        }

        if (!success)
        {
            // An undefined element is reported with the same ArrayIndexOutOfBounds code used by
            // the list and value-array checks.
            throw new StatusException((Status)new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ArrayIndexOutOfBounds), $"VerifyReferenceArrayIndex::VerifyIndex() failed: array {arrayId} element {elementIndex} is not defined.");
        }
    }
}

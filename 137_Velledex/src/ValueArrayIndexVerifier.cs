using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

using System;

/// <summary>
/// The value array index verifier.
/// </summary>
public class ValueArrayIndexVerifier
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
    /// The CallHandleContext for get a working copy of the interface
    /// </param>
    public void VerifyIndex(IEddService eddService, uint arrayId, uint elementIndex, CallHandleContext context)
    {
        var itemReferenceIdentifier = new ReferenceIdentifierElement(ItemTypeEnum.Array, arrayId);
        var compoundKey = new CompoundKey(new[] { itemReferenceIdentifier });
        var itemId = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Array, compoundKey);
        
        // The element count comes from the CountReferenceOrValue attribute. A failed read is
        // rethrown with its own status before any size check.
        var status = AttributeReader.TryReadAttribute(itemId, eddService, AttributeNameEnum.NumberOfElements, context, out var arraySize);
        if (!status.IsSuccessful)
        {
            throw new StatusException(status, $"GetItemAttribute() failed. Container id: {itemId}, item type: {ItemTypeEnum.Array}, attribute name: {AttributeNameEnum.NumberOfElements}, workspace id: {context}, item id: {arrayId}.");
        }

        var numberOfElements = Convert.ToUInt32(arraySize);
        // Unlike a list, a count of 0 means the size is not defined, and it is reported as
        // ArraySizeNotDefined instead of being accepted.
        if (numberOfElements == 0)
        {
            throw new StatusException((Status)new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ArraySizeNotDefined), "Number of element is not defined in DD.");
        }

        // Indexes are zero-based. With a count of 3, index 2 passes and index 3 is out of bounds.
        var statusCode = (elementIndex >= numberOfElements) ? StatusCodes.ConfigurationStatusCode.ArrayIndexOutOfBounds : StatusCodes.ConfigurationStatusCode.Success;

        if (statusCode != StatusCodes.ConfigurationStatusCode.Success)
        {
            status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ArrayIndexOutOfBounds);
            throw new StatusException(status, $"VerifyValueArrayIndex::VerifyIndex() failed: list {arrayId} element {elementIndex} is not allowed.");
        }
    }
}

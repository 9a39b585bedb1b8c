using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;

/// <summary>
/// The list index verifier.
/// </summary>
public class ListIndexVerifier
{
    /// <summary>
    /// Determine if a given element index is valid for the given list 
    /// based on the DD for the device.
    /// </summary>
    /// <param name="eddService">
    /// IEddService implementation for the DD interaction
    /// </param>
    /// <param name="listId">
    /// id of the list to get the deviceServices
    /// </param>
    /// <param name="elementIndex">
    /// id of the element in the list to get the deviceServices
    /// </param>
    /// <param name="context">
    /// The CallHandleContext of the call
    /// </param>
    public void VerifyIndex(IEddService eddService, uint listId, uint elementIndex, CallHandleContext context)
    {
        uint numberOfElements;
        var success = false;

        var itemReferenceIdentifier = new ReferenceIdentifierElement(ItemTypeEnum.List, listId);
        var compoundKey = new CompoundKey(new[] { itemReferenceIdentifier });
        var itemId = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.List, compoundKey);

        // The capacity is read from the device description before any index comparison. A failed
        // read is rethrown with its own status, not as an index error.
        var status = AttributeReader.TryReadAttribute(itemId, eddService, AttributeNameEnum.Capacity, context, out var capacity);

        if (!status.IsSuccessful)
        {
            throw new StatusException(status,
                $"GetItemAttribute() failed. Container id: {itemId}, item type: {ItemTypeEnum.List}, attribute name: {AttributeNameEnum.Capacity}, workspace id: {context}, item id: {listId}.");
        }

        // A missing capacity, or a capacity of 0, is taken as unbounded and accepts every index.
        if (capacity == null || Convert.ToUInt32(capacity) == 0)
        {
            success = true;
        }
        else
        {
            numberOfElements = Convert.ToUInt32(capacity);
            // Indexes are zero-based. With a capacity of 4, indexes 0 to 3 pass and 4 fails.
            if (elementIndex < numberOfElements)
            {
                success = true;
            }
        }

        if (!success)
        {
            status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ArrayIndexOutOfBounds);
            throw new StatusException(status, $"VerifyListIndex::VerifyIndex() failed: list {listId} element {elementIndex} is not allowed.");
        }
    }
}

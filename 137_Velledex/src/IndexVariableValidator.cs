/*
 * Validates the value of an index variable by finding the container the index points into and
 * checking the index against it. ValidateVariableValue reads the variable's Type attribute as the
 * id of that container, asks the EDD service for the container's resolved item type, and picks a
 * value-array, list or reference-array verifier to match. Each branch first checks that the value
 * is an integer type and narrows it to uint, then lets the verifier decide whether that index is
 * valid for the container. Failures surface as a StatusException.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Status;

public class IndexVariableValidator : IVariableValidator
{
    public VariableTypeEnum VariableType => VariableTypeEnum.Index;

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier,
        object value,
        IEddService eddService,
        CallHandleContext context)
    {
        object rawArrayAttributeValue;

        // For an index variable the Type attribute holds the item id of the array it indexes,
        // which the next steps convert to uint and resolve through the EDD service.
        Status arrayStatus = AttributeReader.TryReadAttribute(referenceIdentifier,
            eddService,
            AttributeNameEnum.Type,
            context,
            out rawArrayAttributeValue);

        if (!arrayStatus.IsSuccessful)
        {
            throw new StatusException(arrayStatus,
                $"Unexpected result from getting array type of index variable {referenceIdentifier}.");
        }

        uint arrayItemId = Convert.ToUInt32(rawArrayAttributeValue);
        ItemTypeEnum arrayItemType =
            eddService.GetItemById(referenceIdentifier, arrayItemId, context)
                .EddServiceReferenceIdentifier.ResolvedItemType;

        switch (arrayItemType)
        {
            case ItemTypeEnum.ValueArray:
                ValidateValueAgainstValueArray(value, eddService, context, arrayItemId);
                break;
            case ItemTypeEnum.List:
                ValidateValueAgainstList(value, eddService, context, arrayItemId);
                break;
            case ItemTypeEnum.ReferenceArray:
                ValidateValueAgainstReferenceArray(value, eddService, context, arrayItemId);
                break;
            // Any container other than the three handled kinds is rejected with
            // ItemValueTypeNotSupported, so no index is accepted for it.
            default:
                Status valueTypeNotSupportedStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ItemValueTypeNotSupported);
                throw new StatusException(valueTypeNotSupportedStatus,
                    $"Creating index variable {referenceIdentifier} of unexpected container type {arrayItemType}.");
        }
    }

    private static void ValidateValueAgainstValueArray(object value, IEddService eddService, CallHandleContext context, uint arrayItemId)
    {
        uint index = ValidateAndConvertToIndex(value);

        var verifier = new ValueArrayIndexVerifier();
        verifier.VerifyIndex(eddService, arrayItemId, index, context);
    }

    private static void ValidateValueAgainstList(object value, IEddService eddService, CallHandleContext context, uint arrayItemId)
    {
        uint index = ValidateAndConvertToIndex(value);

        var verifier = new ListIndexVerifier();
        verifier.VerifyIndex(eddService, arrayItemId, index, context);
    }

    private static void ValidateValueAgainstReferenceArray(object value, IEddService eddService, CallHandleContext context, uint arrayItemId)
    {
        uint index = ValidateAndConvertToIndex(value);

        var verifier = new ReferenceArrayIndexVerifier();
        verifier.VerifyIndex(eddService, arrayItemId, index, context);
    }

    private static uint ValidateAndConvertToIndex(object value)
    {
        // The allowed list holds only uint, int, ulong and long, so a short index is not among
        // them even though it would fit.
        WorkspaceValueItem.AssertTypeOneOf(new List<Type> { typeof(uint), typeof(int), typeof(ulong), typeof(long) }, value.GetType());

        // Convert.ToUInt32 throws OverflowException for negative or too-large input, so -1 or
        // 5000000000L fail here before any verifier runs.
        return Convert.ToUInt32(value);
    }
}

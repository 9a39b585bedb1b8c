/*
 * Accepts an unsigned integer value only if it lies inside at least one min/max range read from
 * the item's child references, and otherwise throws an out-of-range status error.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class UnsignedVariableValidator : IVariableValidator
{
    public VariableTypeEnum VariableType => VariableTypeEnum.UnsignedInteger;

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        // A negative int passes this type check, but the Convert.ToUInt64 call below then throws
        // an OverflowException.
        WorkspaceValueItem.AssertTypeOneOf(new List<Type> { typeof(ulong), typeof(int), typeof(byte), typeof(ushort), typeof(uint) }, value.GetType());
        var enumeratedMinMaxReferences = AttributeReader.GetChildReferences((DdItemReferenceIdentifier)referenceIdentifier, eddService, ItemTypeEnum.MinMaxValues, context);
        // Stays false when the item has no min/max ranges, so an empty list rejects every value.
        var valid = false;
        var setValue = Convert.ToUInt64(value);
        using (var iterator = enumeratedMinMaxReferences.GetEnumerator())
            while (iterator.MoveNext())
            {
                var current = iterator.Current;
                var minRef = current.LookUpFeature(FeatureType.MinValue);
                var maxRef = current.LookUpFeature(FeatureType.MaxValue);
                // The stored bounds are also converted to ulong, so the comparison below is
                // unsigned.
                var min = Convert.ToUInt64(minRef.Value);
                var max = Convert.ToUInt64(maxRef.Value);
                // Both bounds are inclusive: with ranges 0..5 and 10..20, the value 5 matches the
                // first range, and 7 matches neither.
                if (setValue >= min && setValue <= max)
                {
                    valid = true;
                    break;
                }
            }

        if (!valid) throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfRange_0012), $"UnsignedVariable::SetVariableValue() failed: {setValue} is out of range.");
    }
}

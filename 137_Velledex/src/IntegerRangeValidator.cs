/*
 * Checks that an integer variable's value falls within at least one of the min/max ranges declared
 * by its Integer child references, and throws a ValueNotWithinRange status otherwise.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Status;

public class IntegerRangeValidator : IVariableValidator
{
    public VariableTypeEnum VariableType => VariableTypeEnum.Integer;

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier,
        object value,
        IEddService eddService, 
        CallHandleContext context)
    {
        // Accepts the same types that IntegerVariable stores, including ushort and uint.
        WorkspaceValueItem.AssertTypeOneOf(new List<Type>{typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint)}, value.GetType());
        var validReferences = AttributeReader.GetChildReferences(referenceIdentifier, 
            eddService,
            ItemTypeEnum.Integer, 
            context);
  
        // Widening to long lets short, ushort, int, uint and long values be compared uniformly
        // against the bounds without overflow.
        var longValue = Convert.ToInt64(value);
        
        var inRange = false;

        // Ranges are inclusive and tried in order, and the first match ends the loop; with ranges
        // [0,10] and [20,30], 25 passes on the second and 15 fails both.
        foreach (var validReference in validReferences)
        {
            var minValueFeature = validReference.LookUpFeature(FeatureType.MinValue);
            var maxValueFeature = validReference.LookUpFeature(FeatureType.MaxValue);

            var min = Convert.ToInt64(minValueFeature.Value);
            var max = Convert.ToInt64(maxValueFeature.Value);
            if (longValue >= min && longValue <= max)
            {
                inRange = true;
                break;
            }
        }

        // If no child references were returned, inRange stays false and every value is rejected.
        if (!inRange)
        {
            Status valueNotValidStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ValueNotWithinRange);
            throw new StatusException(valueNotValidStatus,
                $"IntegerVariable::SetVariableValue() failed: {longValue} is out of range.");
        }
    }
}

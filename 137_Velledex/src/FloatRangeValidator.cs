/*
 * Validates float writes against the min/max ranges the EDD service lists under the variable. A
 * float or double is narrowed to float, and NaN and infinities pass unchecked. The value is
 * accepted as soon as any range contains it; otherwise a StatusException with WriteVariableFailure
 * is thrown.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class FloatRangeValidator : IVariableValidator
{
    #region Implementation of IVariableValidator

    public VariableTypeEnum VariableType
    {
        get { return VariableTypeEnum.Float; }
    }

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        WorkspaceValueItem.AssertTypeOneOf(new List<Type>
                {
                    typeof(float),
                    typeof(double)
                }, value.GetType());
        // A double outside float's range becomes positive or negative infinity after conversion,
        // so it takes the early return below.
        float number = Convert.ToSingle(value);
        if (Single.IsNaN(number) || Single.IsInfinity(number))
        {
            return;
        }

        foreach (EddServiceReference eddServiceReference in AttributeReader.GetChildReferences(
            referenceIdentifier,
            eddService, ItemTypeEnum.MinMaxValues, context))
        {
            IFeature minimumValue = eddServiceReference.LookUpFeature(FeatureType.MinValue);
            IFeature maximumValue = eddServiceReference.LookUpFeature(FeatureType.MaxValue);
            float minimum = Convert.ToSingle(minimumValue.Value);
            float maximum = Convert.ToSingle(maximumValue.Value);

            // Bounds are inclusive, so with a range of 0 to 100, both 0 and 100 pass, while 100.5
            // moves on to the next range. When no ranges are listed, every finite value is
            // rejected.
            if (number >= minimum && number <= maximum)
            {
                return;
            }
        }

        // FloatVariable::SetVariableValue() failed: {0} is out of range.
        throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.WriteVariableFailure),
            string.Format("FloatVariable::SetVariableValue() failed: {0} is out of range.", number));
    }

    #endregion
}

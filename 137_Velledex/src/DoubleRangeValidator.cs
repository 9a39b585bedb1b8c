using System;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;
using IEddService = Velledex.CCS.Fdi.Core.IEddService;

/// <summary>
/// Create specialized validator for: DoubleVariable
/// </summary>
public class DoubleRangeValidator : IVariableValidator
{
    #region Properties
    /// <summary>
    /// Gets the VariableType for this variable.
    /// </summary>
    public VariableTypeEnum VariableType
    {
        get { return VariableTypeEnum.Double; }
    }
    #endregion

    #region Public Interfaces
    /// <summary>
    /// Validates the variable value.
    /// </summary>
    /// <param name="referenceIdentifier">Reference ID object pointing back to the variable in workspace.</param>
    /// <param name="value">The value to be validated.</param>
    /// <param name="eddService">Edd Service.</param>
    /// <param name="context">The execution context.</param>
    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        // The type must be double exactly; a boxed int fails this check even though it could be
        // converted.
        WorkspaceValueItem.AssertTypeEquals(typeof(double), value.GetType());
        double newValue = (double)value;

        // Skip NaN values.
        if (double.IsNaN(newValue))
        {
            return;
        }

        if (double.IsInfinity(newValue))
        {
            return;
        }

        // Each child minimum reference gives one range, with its Value feature as the lower bound
        // and its Constraint feature as the upper bound.
        var minRangeService = AttributeReader.GetChildReferences((DdItemReferenceIdentifier)referenceIdentifier, eddService, ItemTypeEnum.MinMaxValues, context);
        foreach (var minRange in minRangeService)
        {
            var minRangeVariable = minRange.LookUpFeature(FeatureType.Value);
            var maxRangeVariable = minRange.LookUpFeature(FeatureType.MaxValue);

            var minRangeValue = Convert.ToDouble(minRangeVariable.Value);
            var maxRangeValue = Convert.ToDouble(maxRangeVariable.Value);
            // The value passes if it lies inside any one range, with both ends inclusive; with
            // ranges [0,10] and [20,30], 15 fails and 25 passes.
            if (newValue >= minRangeValue && newValue <= maxRangeValue)
            {
                return;
            }
        }
        // Also reached when there are no child minimum references, so any finite value is then
        // rejected.
        throw new Velledex.CCS.Common.Status.StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.DateTime_Out_Of_Range), string.Format("DoubleVariable::SetVariableValue() failed: {0} is out of range.", newValue));
    }
    #endregion
}

using System;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Create specialized validator for: DateTime + 0x0B
/// Variable Type: Date ("Date-only VariableSupport type") 
/// </summary>
public class DateRangeValidator : IVariableValidator
{
    #region Properties
    /// <summary>
    /// Gets the VariableType for this variable.
    /// </summary>
    public VariableTypeEnum VariableType
    {
        get { return VariableTypeEnum.Date; }
    }
    #endregion

    #region Public Interfaces
    /// <summary>
    /// Validates the variable value.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="value">The value.</param>
    /// <param name="eddService">The edd service.</param>
    /// <param name="context">The execution context.</param>
    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        // The type is checked before the cast, so a non-DateTime value never reaches the range
        // check.
        WorkspaceValueItem.AssertTypeEquals(typeof(DateTime), value.GetType());
        DateTime dateValue = (DateTime)value;
        VerifyDate(dateValue);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Validation depending on the range.
    /// FDI allows the following year values for a DateTime variable: 1900 - 2155
    /// </summary>
    /// <param name="dateValue">The date value to validate.</param>
    void VerifyDate(DateTime dateValue) {

        // Both limits are inclusive and use the year only: 1900-01-01 and 2155-12-31 pass, while
        // 1899 and 2156 fall through to the throw.
        if (dateValue.Year >= 1900) 
        {
            if (dateValue.Year <= 2155)
            {
                return;
            }
        }

        // Reached both when the year is below 1900 and when it is above 2155.
        throw new Velledex.CCS.Common.Status.StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.DateTime_Out_Of_Range), String.Format("VerifyDate failed: the date is out of valid range."));
    }
    #endregion
}

using System;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Create specialized validator for: DateTime
/// </summary>
public class DateTimeMinimumValidator : IVariableValidator
{
    #region Properties
    /// <summary>
    /// Gets the VariableType for this variable.
    /// </summary>
    public VariableTypeEnum VariableType
    {
        get { return VariableTypeEnum.DateTime; }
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
        // The type is checked before the cast below, and a null value throws at GetType before any
        // range check.
        WorkspaceValueItem.AssertTypeEquals(typeof(DateTime), value.GetType());

        // add validation for the date value
        if (((DateTime)value).Year < 1984)
        {
            throw new Velledex.CCS.Common.Status.StatusException(new Velledex.CCS.Fdi.Core.ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.DateTime_Out_Of_Range), String.Format("VerifyDateTime failed: the date is out of valid range.  January 1, 1984 or greater"));
        }
    }

    #endregion
}

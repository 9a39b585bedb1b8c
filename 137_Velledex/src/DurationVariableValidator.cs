/*
 * Rejects a duration write whose whole-day part is negative. It serves as the validator for the
 * Duration variable type. A failed check throws a StatusException carrying WriteVariableFailure;
 * otherwise the method returns with no effect.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class DurationVariableValidator : IVariableValidator
{
    #region Implementation of IVariableValidator

    public VariableTypeEnum VariableType
    {
        get { return VariableTypeEnum.Duration; }
    }

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        WorkspaceValueItem.AssertTypeEquals(typeof(TimeSpan), value.GetType());
        TimeSpan duration = (TimeSpan)value;
        // TimeSpan.Days truncates toward zero, so a negative span shorter than a day, such as
        // minus five hours, has Days equal to 0 and passes this check.
        if (duration.Days < 0)
        {
            // DurationVariable - duration out of range (days > 0): duration.
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.WriteVariableFailure),
                string.Format(
                    "DurationVariable - duration out of range (days > 0) - {0}",
                    duration.Days));
        }
    }

    #endregion
}

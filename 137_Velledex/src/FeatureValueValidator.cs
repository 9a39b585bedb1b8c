/*
 * Validates writes to enumerated variables against the enumeration items the EDD service lists
 * under the variable. The value must be one of five integer types. It is converted to uint and
 * compared with each item's Value feature, and the first match returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Accepts an enumerated value only if some enumeration item under the variable has a matching
/// value.
/// </summary>
public class FeatureValueValidator : IVariableValidator
{
    #region Implementation of IVariableValidator

    public VariableTypeEnum VariableType
    {
        get { return VariableTypeEnum.Enumerated; }
    }

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        WorkspaceValueItem.AssertTypeOneOf(new List<Type>
            {
                typeof(uint),
                typeof(int),
                typeof(byte),
                typeof(ushort),
                typeof(ulong)
            }, value.GetType());
        // Convert.ToUInt32 throws OverflowException for a negative int or an oversized ulong
        // before any enumeration lookup is made.
        uint number = Convert.ToUInt32(value);

        if (
            AttributeReader.GetChildReferences(
                referenceIdentifier,
                eddService, ItemTypeEnum.Enumerations, context)
            .Select(
                eddServiceReference =>
                    eddServiceReference.LookUpFeature(FeatureType.Value))
            .Any(status => Convert.ToUInt32(status.Value) == number))
            return;

        // Reached when no item matches, including when the variable has no enumeration items at
        // all, so an empty list rejects every value.
        throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidEnumeratedValue),
            string.Format("Value {0} is not defined for variable {1}.", value, referenceIdentifier));
    }

    #endregion
}

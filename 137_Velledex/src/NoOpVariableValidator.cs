using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// A variable validator that accepts every value.
/// </summary>
public class NoOpVariableValidator : IVariableValidator
{
    /// <summary>
    ///     Gets the variable type of the validator.
    /// </summary>
    /// <value>The variable type.</value>
    public VariableTypeEnum VariableType => VariableTypeEnum.Boolean;

    /// <summary>
    /// Accepts the input data without any check.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier of the item being validated.</param>
    /// <param name="value">The value to be checked.</param>
    /// <param name="eddService">The EDD services of the data item.</param>
    /// <param name="context">The call handle context for this request.</param>
    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
    }
}

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class Type19VariableValidator : IVariableValidator
{
    /// <summary>
    /// TimeValue (type 19) gets no checks; every value, null included, passes.
    /// </summary>
    public VariableTypeEnum VariableType => VariableTypeEnum.TimeValue;

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value,
        IEddService eddService, CallHandleContext context)
    {
    }
}

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Time (type 17) gets no checks; every value, null included, passes.
/// </summary>
public class Type17VariableValidator : IVariableValidator
{
    public VariableTypeEnum VariableType => VariableTypeEnum.Time;

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value,
        IEddService eddService, CallHandleContext context)
    {
    }
}

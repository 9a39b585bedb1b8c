using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

public class Type19VariableValidator : IVariableValidator
{
    /// <summary>
    /// Type 19 gets no checks; every value, null included, passes.
    /// </summary>
    public VariableTypeEnum VariableType => (VariableTypeEnum)19;

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value,
        IEddService eddService, CallHandleContext context)
    {
    }
}

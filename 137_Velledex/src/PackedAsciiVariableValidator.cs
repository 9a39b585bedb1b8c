using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Validator for packed ASCII variables (the twentieth of 114's storage validators): a string no
/// longer than the variable's size, of ASCII characters, as for the other string types.
/// </summary>
public class PackedAsciiVariableValidator : StringVariableBase2, IVariableValidator
{
    public VariableTypeEnum VariableType => VariableTypeEnum.PackedAscii;

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        WorkspaceValueItem.AssertTypeEquals(typeof(string), value.GetType());
        string stringValue = (string)value;
        VerifyInputStringSize((DdItemReferenceIdentifier)referenceIdentifier, eddService, ItemTypeEnum.Variable, AttributeNameEnum.VariableSize, stringValue, context, out object _);
        VerifyInputAsciiCharacters(stringValue);
    }
}

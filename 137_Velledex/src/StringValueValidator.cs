/*
 * Validates writes to variables of the Euc type. It checks that the value is a string, then passes
 * it to the inherited VerifyInputStringSize with the EucItem item type and the VariableSize
 * attribute.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class StringValueValidator : StringVariableBase2, IVariableValidator
{
    #region Implementation of IVariableValidator

    public VariableTypeEnum VariableType
    {
        get { return VariableTypeEnum.Euc; }
    }

    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        WorkspaceValueItem.AssertTypeEquals(typeof(string), value.GetType());
        string euc = (string)value;

        object eucAttributeValue;
        // The attribute value that this call returns through its out parameter is not used
        // afterwards.
        VerifyInputStringSize(referenceIdentifier, eddService, ItemTypeEnum.EucItem, AttributeNameEnum.VariableSize, euc,
            context, out eucAttributeValue);
    }

    #endregion
}

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Validator for password variables, selected through VariableType.
/// </summary>
public class StringVariableValidator2 : StringVariableBase2, IVariableValidator
{
  #region IVariableValidator Members

  /// <summary>
  /// The type which this validator can validate.
  /// </summary>
  public VariableTypeEnum VariableType => VariableTypeEnum.Password;


  /// <summary>
  /// Validate the value of the VariableValue (before assigning it), to specify whether an action can be carried out on this value.
  /// </summary>
  /// <param name="referenceIdentifier">ReferenceIdentifier whose value is to be checked. </param>
  /// <param name="value">Value to be checked.</param>
  /// <param name="eddService">EDD service object to be used for validator. </param>
  /// <param name="context">the call handle within this variable will be validated</param>
  public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
  {
    // The type is asserted first so the casts below cannot fail on a non-string value.
    WorkspaceValueItem.AssertTypeEquals(typeof(string), value.GetType());

    object maximumSize;
    string stringValue = (string)value;
    // The size is checked before the characters, so a value that is both too long and has bad
    // characters reports the size failure. The cast requires the identifier to be a
    // DdItemReferenceIdentifier at runtime.
    this.VerifyInputStringSize((DdItemReferenceIdentifier)referenceIdentifier, eddService, ItemTypeEnum.Variable, AttributeNameEnum.VariableSize, stringValue, context, out maximumSize);

    // Runs only when the size check did not throw.
    this.VerifyInputAsciiCharacters((string)value);
  }

  #endregion
}

/*
 * Validates a value for an ASCII string variable: it must be exactly a string, then it goes
 * through the inherited size check against the variable's Value attribute and the inherited
 * character check, in that order.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Validates values of ASCII string variables.
/// </summary>
public class StringVariableValidator : StringVariableBase2, IVariableValidator
{
    #region Public methods

    #region IVariableValidator impl.

	public VariableTypeEnum VariableType
	{
		get { return VariableTypeEnum.Ascii; }
	}

	/// <summary>
	/// A null value throws at value.GetType() before any check runs.
	/// </summary>
	public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier,
		object value, IEddService eddService, CallHandleContext context)
	{
		// Begin, Validate the value
		WorkspaceValueItem.AssertTypeEquals(typeof(string), value.GetType());

		// The cast cannot fail here, because the assertion above has already checked the exact
		// runtime type.
		string stringValue = (string)value;

		object result;
		VerifyInputStringSize((DdItemReferenceIdentifier)referenceIdentifier,
			eddService, ItemTypeEnum.Variable, AttributeNameEnum.Value,
			stringValue, context, out result);
		VerifyInputAsciiCharacters(stringValue);
	}
	#endregion IVariableValidator impl.

    #endregion Public methods
}

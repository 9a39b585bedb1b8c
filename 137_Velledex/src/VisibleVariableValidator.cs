using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;

/// <summary>
/// The visible variable validator.
/// </summary>
public class VisibleVariableValidator : StringVariableBase2, IVariableValidator
{
    /// <summary>
    /// Gets the variable type enum - VariableType 
    /// </summary>
    public VariableTypeEnum VariableType => VariableTypeEnum.Visible;

    /// <summary>
    /// The validate variable value.
    /// </summary>
    /// <param name="referenceIdentifier">
    /// The referenceIdentifier.
    /// </param>
    /// <param name="value">
    /// The value to validate assignment.
    /// </param>
    /// <param name="eddService">
    /// The EDD service.
    /// </param>
    /// <param name="context">
    /// The context for the call.
    /// </param>
    public void ValidateVariableValue(
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object value,
        IEddService eddService,
        CallHandleContext context)
    {
        // A null value throws NullReferenceException from GetType before the type assertion runs.
        WorkspaceValueItem.AssertTypeEquals(typeof(string), value.GetType());
        var myValue = (string)value;

        // The size check runs before the character check, so a string that is both too long and
        // has out-of-range characters is reported for its size.
        VerifyInputStringSize(
            (DdItemReferenceIdentifier)referenceIdentifier,
            eddService,
            ItemTypeEnum.Variable,
            AttributeNameEnum.MinMaxValues,
            myValue,
            context,
            out var validRange);

        // Runs only after the size check has passed.
        this.VerifyInputVisibleCharacters(myValue);
    }

    /// <summary>
    /// Verify the ACSII characters are valid for the property name.
    /// </summary>
    /// <param name="propertyName">
    /// The individual item name to check for visible characters.
    /// </param>
    private void VerifyInputVisibleCharacters(string propertyName)
    {
        int characterValue = 0;
        foreach (var character in propertyName.ToCharArray())
        {
            characterValue = character;

            // Each UTF-16 code unit above 127 fails, so 'é' (233) is rejected while all of 0 to
            // 127 passes, control characters included. An empty string passes.
            if (characterValue > 127)
            {
                // Uses the ArrayIndexOutOfBounds code even though the failure is a character-range
                // error.
                throw new StatusException((Status)new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ArrayIndexOutOfBounds), $"VisibleVariable - VerifyInputVisibleCharacters() failed: character '{character}' in '{propertyName}' is out of valid characters set range.");
            }
        }
    }
}

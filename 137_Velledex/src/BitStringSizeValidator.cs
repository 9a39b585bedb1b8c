using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// The class BitStringVariable size validator.
/// </summary>
public class BitStringSizeValidator : IVariableValidator
{
    /// <summary>
    ///     Gets the variable type of the bit string validator.
    /// </summary>
    /// <value>The bit string variable type.</value>
    public VariableTypeEnum VariableType => VariableTypeEnum.BitString;

    /// <summary>
    /// Validates the input data.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier of the item being validated.</param>
    /// <param name="value">The value to be checked.</param>
    /// <param name="eddService">The EDD services for which to interact to validate data item.</param>
    /// <param name="context">The call handle context for this request.</param>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException">It would raise the respective <see cref="Velledex.CCS.Common.Status.Status" /> as described below. <br />
    /// <list type="table">
    /// <item>
    /// <term><see cref="ConfigurationStatusCode.WrongObjectTypePassed" /></term>
    /// <description>Throw WrongObjectTypePassed if unexpected data type is passed.</description>
    /// </item>
    /// </list>
    /// </exception>
    public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
    {
        // The type is checked before the cast on the next line, so a wrong type raises a status
        // error instead of an invalid cast. A null value fails here before any check.
        WorkspaceValueItem.AssertTypeEquals(typeof(byte[]), value.GetType());
        VerifyInputSize(referenceIdentifier, eddService, (byte[])value, context);
    }
    
    #region Private methods

    /// <summary>
    /// Verifies the input size.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier of the item being validated.</param>
    /// <param name="eddService">The EDD services for which to interact to validate data item.</param>
    /// <param name="value">The input value to be verified.</param>
    /// <param name="context">The call handle context for this request.</param>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException">It would raise the respective <see cref="Velledex.CCS.Common.Status.Status" /> as described below. <br />
    /// <list type="table">
    /// <item>
    /// <term><see cref="ConfigurationStatusCode.InputIsOutOfRange" /></term>
    /// <description>Throw InputIsOutOfRange if out of range data is passed.</description>
    /// </item>
    /// </list>
    /// </exception>
    private void VerifyInputSize(DdItemReferenceIdentifier referenceIdentifier, IEddService eddService, byte[] value, CallHandleContext context)
    {
        object length;

        // Without the description's length there is nothing to compare against, so a failed read
        // is reported as an EDD service error rather than accepting the value.
        if (AttributeReader.TryReadAttribute(referenceIdentifier, eddService, AttributeNameEnum.Length, context, out length).IsSuccessful == false)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.EddServiceException), $"BitStringVariable::VerifyInputSize() failed. Item id: {referenceIdentifier}, item type: {ItemTypeEnum.Variable}, attribute name: {AttributeNameEnum.Length}, call handle: {context}.");
        }
        // The length must split into whole bytes. For example, 12 is rejected even when the input
        // is short enough, while 16 is accepted.
        if (Convert.ToInt32(length) % 8 != 0)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidBitStringLength), $"BitStringVariable::VerifyInputSize() failed - length is not a multiple of 8 - [{length}]. Item id: {referenceIdentifier}, item type: {ItemTypeEnum.Variable}, attribute name: {AttributeNameEnum.Length}, call handle: {context}.");
        }
        // The byte count of the input is compared with the length figure divided by eight.
        // With a length of 16, an array of up to 2 bytes passes and an
        // array of 3 fails. An empty array always passes.
        if (value.Length > Convert.ToInt32(length) / 8)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InputIsOutOfRange), "BitStringVariable::VerifyInputSize() failed: the input is out of range.");
        }
    }

    #endregion Private methods
}

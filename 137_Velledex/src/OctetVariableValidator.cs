using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class OctetVariableValidator : IVariableValidator
{
  #region IVariableValidator Members

  /// <summary>
  /// The type which this validator can validate.
  /// </summary>
  public VariableTypeEnum VariableType => VariableTypeEnum.Octet;

  /// <summary>
  /// Validate the value of the Octet variable (before assigning it), to specify whether an action can be carried out on this value.
  /// </summary>
  /// <param name="referenceIdentifier">ReferenceIdentifier whose value is to be checked. </param>
  /// <param name="value">Value to be checked.</param>
  /// <param name="eddService">EDD service object to be used for validator. </param>
  /// <param name="context">the call handle within this variable will be validated</param>
  public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
  {
    // The type is asserted before the cast, so a value of another type fails here rather than with
    // a cast exception below; a null value throws on GetType.
    WorkspaceValueItem.AssertTypeEquals(typeof(byte[]), value.GetType());
    // Only the length is checked; the byte contents are not inspected.
    VerifyInputSize(referenceIdentifier, eddService, (byte[])value, context);
  }

  #endregion

  #region Private Methods

  /// <summary>
  /// Verify if the size of an input byte array extracted from the input parameter 'value' is within the range of the Octet variable.
  /// </summary>
  /// <param name="referenceIdentifier"><see cref="ReferenceIdentifier"/></param>
  /// <param name="eddService"><see cref="IEddService"/></param>
  /// <param name="octetArray">Input byte array value to be verified.</param>
  /// <param name="context">the call handle within this variable will be validated</param>
  private void VerifyInputSize(DdItemReferenceIdentifier referenceIdentifier, IEddService eddService, byte[] octetArray, CallHandleContext context)
  {
    object maximumSize;

    // check if input variable is valid
    StatusException statusException;
    // The limit comes from the device description at validation time, so the same array can pass
    // for one variable and fail for another.
    var status = AttributeReader.TryReadAttribute(referenceIdentifier, eddService, AttributeNameEnum.VariableSize, context, out maximumSize);

    // A failed attribute read is reported as a communication failure, not as an out-of-range
    // value, so callers can tell the two apart.
    if (!status.IsSuccessful)
    {
      statusException = new StatusException(
        new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CommFail),
        string.Format("OctetVariable::VerifyInputSize() failed. Item id: {0}, item type: {1}, attribute name: {2}, context: {3}.", referenceIdentifier, ItemTypeEnum.Variable, AttributeNameEnum.VariableSize, context));
      throw statusException;
    }

    // The limit is inclusive: with a size of 4, a 4-byte array passes and a 5-byte array fails. An
    // empty array always passes unless the size is negative.
    if (octetArray.Length > Convert.ToInt32(maximumSize))
    {
      // Input value is out of range
      string message = string.Format("OctetVariable::VerifyInputSize() failed: the input is out of range.");
      statusException = new StatusException(
        new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.OutOfRange), message);
      throw statusException;
    }
  }

  #endregion
}

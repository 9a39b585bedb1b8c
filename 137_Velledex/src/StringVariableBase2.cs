/*
 * Checks a string before it is used as a variable value. One method reads the item's size
 * attribute through the EDD service and rejects longer strings, and the other rejects characters
 * outside a fixed range. Both signal failure by throwing StatusException.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;

public abstract class StringVariableBase2
{
	protected void VerifyInputStringSize(DdItemReferenceIdentifier itemId, IEddService eddService, ItemTypeEnum itemType, AttributeNameEnum attributeName, string item, CallHandleContext context, out object size)
	{
		// The size that is read is also passed back through the out parameter, even when the later
		// length check throws.
		Status status = AttributeReader.TryReadAttribute(itemId, eddService, AttributeNameEnum.VariableSize, context, out size);
		if (!status.IsSuccessful)
		{
			throw new StatusException(status, $"StringVariable::VerifyInputStringSize() failed. Item id: {itemId}, item type: {ItemTypeEnum.Variable}, attribute name: {AttributeNameEnum.VariableSize}, context: {context}.");
		}

		// For example, a size of 8 with a 9-character string throws SourceDataBad.
		if (item.Length > Convert.ToInt32(size))
		{
			throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.SourceDataBad), $"StringVariable::VerifyInputAsciiCharacters() failed: the input string is out of size.");
		}
	}

	protected void VerifyInputAsciiCharacters(string value)
	{
		string checkvalue = value;
		for (int i = 0; i < checkvalue.Length; ++i)
		{
			char item = checkvalue[i];
			// Only characters from U+0020 to U+00FF pass, so a tab (9) fails and 'é' (233) passes.
			if ((item.CompareTo(' ') < 0) || (item.CompareTo((char)Convert.ToUInt16(255)) > 0))
			{
				throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.SourceDataBad), $"StringVariable::VerifyInputAsciiCharacters() failed: character '{item}' in '{value}' is out of valid characters set range.");
			}
		}
	}
}

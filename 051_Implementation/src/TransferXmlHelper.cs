/*
 * Holds shared names for transfer XML elements, attributes, data types and operations. Helpers
 * convert between hex strings and byte arrays, and fetch required attributes or elements. Missing
 * or badly shaped data becomes a StatusException with InvalidTransferData.
 */
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Status;

public static class TransferXmlHelper
{
	/// <summary>
	/// These strings are compared with XML exactly as written, so changing one changes the expected
	/// transfer format.
	/// </summary>
	public const string CommandAttribute = "COMMAND";
	public const string HeaderElement = "Header";
	public const string RequestDataElement = "RequestData";
	public const string ResponseDataElement = "ResponseData";
	public const string ResponseCodesName = "RESPONSE_CODES";
	public const string RequestDataTypesElement = "RequestDataTypes";
	public const string ResponseDataTypesElement = "ResponseDataTypes";
	public const string EddDataTypeInfoElement = "EddDataTypeInfo";
	public const string EddDataTypeElement = "EddDataType";
	public const string SizeElement = "Size";
	public const string BooleanType = "BOOLEAN";
	public const string DoubleType = "DOUBLE";
	public const string FloatType = "FLOAT";
	public const string IntegerType = "INTEGER";
	public const string UnsignedIntegerType = "UNSIGNED_INTEGER";
	public const string DateType = "DATE";
	public const string DateAndTimeType = "DATE_AND_TIME";
	public const string DurationType = "DURATION";
	public const string TimeType = "TIME";
	public const string TimeValueType = "TIME_VALUE";
	public const string BitEnumeratedType = "BIT_ENUMERATED";
	public const string EnumeratedType = "ENUMERATED";
	public const string AsciiType = "ASCII";
	public const string BitStringType = "BITSTRING";
	public const string EucType = "EUC";
	public const string OctetType = "OCTET";
	public const string PackedAsciiType = "PACKED_ASCII";
	public const string PasswordType = "PASSWORD";
	public const string VisibleType = "VISIBLE";
	public const string RequestValue = "REQUEST";
	public const string ReplyValue = "REPLY";
	public const string ReceiveDataElement = "receiveData";
	public const string SendDataElement = "sendData";
	public const string OperationType = "OPERATION";
	public const string OdIndexName = "OD_INDEX";
	public const string OdSubIndexName = "OD_SUB_INDEX";
	public const string DataValueName = "DATA";
	public const string ReadOperation = "READ";
	public const string WriteOperation = "WRITE";
	public const string GetOdOperation = "GETOD";
	public const string ResponseCodeElement = "ResponseCode";
	public const string ErrorClassElement = "ErrorClass";
	public const string AdditionalCodeElement = "AdditionalCode";
	public const string AdditionalDescriptionElement = "AdditionalDescription";

	public static byte[] HexToBytes(string hex)
	{
		// Empty input gives an empty array, and null input throws NullReferenceException.
		int length = hex.Length;
		if (length % 2 != 0)
		{
			throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidTransferData, StatusType.Error, false), "Request Data formatting error.  Check that it is hexBinary.");
		}
		byte[] bytes = new byte[length / 2];
		// Takes two characters per byte, so "0A1F" gives {0x0A, 0x1F}. A non-hex pair makes
		// Convert.ToByte throw FormatException, not StatusException.
		for (int i = 0; i < length; i += 2)
		{
			bytes[i / 2] = System.Convert.ToByte(hex.Substring(i, 2), 16);
		}
		return bytes;
	}

	public static string BytesToHex(byte[] bytes)
	{
		// BitConverter gives "0A-1F", and removing the dashes gives uppercase "0A1F". This is the
		// reverse of HexToBytes.
		return System.BitConverter.ToString(bytes).Replace("-", "");
	}

	public static XAttribute GetRequiredAttribute(XElement element, string name)
	{
		// The name has no namespace, so only attributes without a namespace match.
		XAttribute xAttribute = element.Attribute(name);
		if (xAttribute == null)
		{
			throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidTransferData, StatusType.Error, false), string.Format("Attribute {0} not found in Transfer Data.", name));
		}
		return xAttribute;
	}

	public static XElement GetRequiredElement(XElement element, string name)
	{
		// Returns the first direct child with this name, with no namespace. Deeper descendants are
		// not searched.
		XElement xElement = element.Element(name);
		if (xElement == null)
		{
			throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidTransferData, StatusType.Error, false), string.Format("Element {0} not found in Transfer Data.", name));
		}
		return xElement;
	}

	public static System.Collections.Generic.List<XElement> GetRequiredElements(XElement element, string name)
	{
		System.Collections.Generic.IEnumerable<XElement> enumerable = element.Elements(name);
		if (enumerable == null)
		{
			throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidTransferData, StatusType.Error, false), string.Format("Elements {0} not found in Transfer Data.", name));
		}
		// Only direct children are included, in document order. If nothing matches, the list is
		// empty.
		return enumerable.ToList();
	}
}

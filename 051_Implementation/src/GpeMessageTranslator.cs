using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;

/// <summary>
/// Converts GPE requests and responses between the internal
/// types and XML strings
/// </summary>
public class GpeMessageTranslator : IRequestBuilder
{
    /// <summary>GPE XML namespace </summary>
    public static readonly XNamespace GpeNamespace = "http://CYVOVAN/2012/FDI/PROFILE/GPE";
    private readonly IDotNetWrapper dotNetWrapper;

    /// <summary>
    /// Gets the protocol which this class represents.
    /// </summary>
    public Type ResponseType
    {
        get;
        private set;
    }

    /// <summary>
    /// Initialization
    /// </summary>
    /// <param name="dotNetWrapper"></param>
    public GpeMessageTranslator(IDotNetWrapper dotNetWrapper)
    {
        this.dotNetWrapper = dotNetWrapper;
        // Fixed at construction, since the setter is private.
        ResponseType = typeof(GpeProtocol);
    }

    /// <summary>
    /// This instance is used when the GPE request is received from the device
    /// as an xml string, we convert it to the respective GpeRequestData object.
    /// </summary>
    /// <param name="request"></param>
    /// <param name="commNetworkAddress">This is required to parse the message from device. </param>
    /// <returns></returns>
    /// <exception cref="Velledex.CCS.Common.Status.StatusException"></exception>
    public RequestBase CreateRequest(string request, uint commNetworkAddress)
    {
        try
        {
            // Single() throws unless exactly one sendData element in the GPE namespace exists at
            // or under the root. Any exception in this block, including that one, is rethrown as a
            // parse-error StatusException.
            XElement doc = XElement.Parse(request).DescendantsAndSelf(GpeNamespace + "sendData").Single();
            string header = TransferXmlHelper.GetRequiredAttribute(doc, "Header").Value;
            // Malformed hex from this attribute is also reported as a parse error.
            byte[] requestData = TransferXmlHelper.HexToBytes(TransferXmlHelper.GetRequiredAttribute(doc, "RequestData").Value); // Convert hex string to byte array
            var requestParams = TransferXmlHelper.GetRequiredElements(TransferXmlHelper.GetRequiredElement(doc, "RequestDataTypes"), "EddDataTypeInfo"); //paramters of the gpe request
            List<ParameterTypeAndSize> requestParamTypes = new List<ParameterTypeAndSize>(); // a list of request types

            // Entries are added in document order, so list positions match the order of the XML
            // entries.
            foreach (var datatypeInfo in requestParams)
            {
                XAttribute eddDataTypeAttribute = TransferXmlHelper.GetRequiredAttribute(datatypeInfo, "EddDataType");
                XAttribute sizeAttribute = TransferXmlHelper.GetRequiredAttribute(datatypeInfo, "Size");
                // ushort.Parse rejects sizes that are non-numeric or above 65535, which also ends
                // up as a parse error.
                var parameterType = new ParameterTypeAndSize(this.ParseDataType(eddDataTypeAttribute), ushort.Parse(sizeAttribute.Value));
                requestParamTypes.Add(parameterType);
            }

            var responseParams = TransferXmlHelper.GetRequiredElements(TransferXmlHelper.GetRequiredElement(doc, "ResponseDataTypes"), "EddDataTypeInfo");

            List<ParameterTypeAndSize> responseParamTypes = new List<ParameterTypeAndSize>(); // a list of response types

            foreach (var datatypeInfo in responseParams)
            {
                XAttribute eddDataTypeAttribute = TransferXmlHelper.GetRequiredAttribute(datatypeInfo, "EddDataType");
                XAttribute sizeAttribute = TransferXmlHelper.GetRequiredAttribute(datatypeInfo, "Size");
                var parameterType = new ParameterTypeAndSize(this.ParseDataType(eddDataTypeAttribute), ushort.Parse(sizeAttribute.Value));
                responseParamTypes.Add(parameterType);
            }

            return new GpeRequestData(header, requestParamTypes, responseParamTypes, requestData, 0, 0);
        }
        catch (Exception ex)
        {
            // Every failure becomes the same warning status, with the original exception kept as
            // the inner exception.
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.DeviceServicesError_ParseError, StatusType.Warning, false),
                                                        "Error parsing Hart Transfer Request", ex);
        }
    }

    /// <summary>
    /// Parses the data type.
    /// </summary>
    /// <param name="protocolAttribute">The protocol attribute.</param>
    /// <returns></returns>
    private VariableTypeEnum ParseDataType(XAttribute protocolAttribute)
    {
        switch (protocolAttribute.Value)
        {
            case "FLOAT":
                return VariableTypeEnum.Float;
            case "DOUBLE":
                return VariableTypeEnum.Double;
            case "INTEGER":
                return VariableTypeEnum.Integer;
            case "UNSIGNED_INTEGER":
                return VariableTypeEnum.UnsignedInteger;
            case "BITSTRING":
                return VariableTypeEnum.BitString;
            case "OCTET":
                return VariableTypeEnum.Octet;
            case "ENUMERATED":
                return VariableTypeEnum.Enumerated;
            case "BIT_ENUMERATED":
                return VariableTypeEnum.BitEnumerated;
            case "ASCII":
                return VariableTypeEnum.Ascii;
            case "PACKED_ASCII":
                return VariableTypeEnum.PackedAscii;
            case "PASSWORD":
                return VariableTypeEnum.Password;
            case "EUC":
                return VariableTypeEnum.Euc;
            case "TIME":
                return VariableTypeEnum.Time;
            case "DATE":
                return VariableTypeEnum.Date;
            case "DURATION":
                return VariableTypeEnum.Duration;
            case "TIME_VALUE":
                return VariableTypeEnum.TimeValue;
            case "DATE_AND_TIME":
                return VariableTypeEnum.DateTime;
            case "BOOLEAN":
                return VariableTypeEnum.Boolean;
            case "VISIBLE":
                return VariableTypeEnum.Visible;
            // Matching is exact and case-sensitive. Any other name throws, and CreateRequest turns
            // that into a parse error.
            default: throw new InvalidOperationException(string.Format("Invalid protocol {0}", protocolAttribute.Value));
        }
    }

    /// <summary>
    /// This instance is used when the GPE response is received from the device
    /// as a GpeResponseData object, we convert it to the respective xml string.
    /// </summary>
    /// <param name="response"></param>
    /// <returns></returns>
    public string ReadResponse(ResponseBase response)
    {
        // A response of any other type throws InvalidCastException here, and this method does not
        // catch it.
        GpeResponseData responseData = (GpeResponseData)response;
        int responseDataLength = 0;
        if (responseData.ResponseData != null)
        {
            responseDataLength = responseData.ResponseData.Length;
        }
        // The buffer is two bytes longer than the payload. The payload is copied in at offset 2,
        // so the first two bytes stay zero. A 3-byte payload gives 5 bytes, or 10 hex characters
        // starting with "0000". A null or empty payload still yields those two zero bytes.
        byte[] hexToSend = new byte[responseDataLength + 2];
        if (responseDataLength > 0)
        {
            dotNetWrapper.ArrayConstrainedCopy(((GpeResponseData)response).ResponseData, 0, hexToSend, 2, responseDataLength);
        }
        string responseDataString = TransferXmlHelper.BytesToHex(hexToSend);
        byte[] responseCode = BitConverter.GetBytes(((GpeResponseData)response).ResponseCode);

        // BitConverter returns bytes in host order. Reversing them on little-endian hosts puts the
        // most significant byte first, so the hex string is the same on every platform.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(responseCode);
        }

        string responseCodeString = TransferXmlHelper.BytesToHex(responseCode);
        return new XElement(GpeNamespace + "receiveData", new XAttribute("ResponseData", responseDataString), new XAttribute("RESPONSE_CODES", responseCodeString)).ToString();
    }
}

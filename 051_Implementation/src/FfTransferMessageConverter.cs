/*
 * Converts FF transfer exchanges between XML in the profile namespace and request or response
 * objects. CreateRequest reads the OPERATION attribute of a sendData element and builds a get-OD,
 * read or write request, turning any failure into one StatusException. ReadResponse writes an
 * FfResponseData as a receiveData element with hex DATA and, when an error class is set, a
 * ResponseCode child.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Data;

public class FfTransferMessageConverter : IRequestBuilder
{
    public static readonly System.Xml.Linq.XNamespace ProfileNamespace = "http://fieldbus.org/2012/fdi/profile/foundation";

    public Type ResponseType { get; private set; }

    /// <summary>
    /// Initializes a new instance of the FfTransferMessageConverter class
    /// </summary>
    public FfTransferMessageConverter()
    {
        ResponseType = typeof(FieldbusProtocol);
    }

    public RequestBase CreateRequest(string exchangeBuffer, uint session)
    {
        RequestBase request = null;

        try
        {
            // Single throws when the XML holds no sendData element or more than one, counting the
            // root itself; the catch below converts that exception.
            var sendData = XElement.Parse(exchangeBuffer)
                .DescendantsAndSelf(ProfileNamespace + "sendData").Single();

            var command = TransferXmlHelper.GetRequiredAttribute(sendData, "OPERATION").Value;

            if (command == "GETOD")
            {
                request = new FfGetOdRequest();
            }
            else
            {
                // Every operation except GETOD needs the index and sub-index, so a missing or
                // non-numeric value throws and ends as the same status error.
                var odIndex = UInt32.Parse(TransferXmlHelper.GetRequiredAttribute(sendData, "OD_INDEX").Value);
                var odSubIndex = UInt32.Parse(TransferXmlHelper.GetRequiredAttribute(sendData, "OD_SUB_INDEX").Value);

                switch (command)
                {
                    case "READ":
                        request = new FfReadParamRequest(odIndex, odSubIndex, session, 0);
                        break;

                    case "WRITE":
                        var writeData = TransferXmlHelper.HexToBytes(TransferXmlHelper.GetRequiredAttribute(sendData, "DATA").Value);
                        request = new FfWriteParamRequest(odIndex, odSubIndex, writeData, session, 0);
                        break;

                    default:
                        throw new StatusException(new Status(StatusCodes.InformationModelStatus.ERR_FF_INVALID_TRANSFER_REQUEST, StatusType.Error, false), "Invalid Operation found for FF Transfer Request");

                }
            }
        }
        catch (Exception ex)
        {
            // The StatusException from the default case is also caught here and wrapped again, so
            // callers always get this message with the first exception as inner.
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.ERR_FF_INVALID_TRANSFER_REQUEST, StatusType.Error, false), "Error parsing FF Transfer Request", ex);
        }

        return request;
    }

    public String ReadResponse(ResponseBase response)
    {
        var ffResponse = (FfResponseData)response;
        var responseXml = new XElement(ProfileNamespace + "receiveData");

        if (ffResponse.ResponseData != null && ffResponse.ResponseData.Length > 0)
        {
            var dataString = TransferXmlHelper.BytesToHex(ffResponse.ResponseData);
            responseXml.Add(new XAttribute("DATA", dataString));
        }

        // An ErrorClass of zero means no error, so no ResponseCode element is written.
        if (ffResponse.ErrorClass > 0)
        {
            // Packs class and code into one ushort; on a little-endian machine ErrorClass is the
            // low byte, so class 5 with code 2 gives 0x0205, which is 517.
            var errorClassAndCode = BitConverter.ToUInt16(new byte[] { ffResponse.ErrorClass, ffResponse.ErrorCode }, 0);
            var additionalCode = ffResponse.AddCode;
            var responseCode = new XElement(ProfileNamespace + "ResponseCode", new XAttribute("ErrorClass", errorClassAndCode),
                new XAttribute("AdditionalCode", additionalCode));

            responseXml.Add(responseCode);
        }

        return responseXml.ToString();
    }

}

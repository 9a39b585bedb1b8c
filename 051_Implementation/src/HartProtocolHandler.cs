/*
 * Converts HART transfer XML into request objects, and response objects back into XML.
 * CreateRequest finds the one sendData element in HartNamespace and reads its COMMAND and hex
 * REQUEST attributes through TransferXmlHelper to build a HartRequestData. ReadResponse packs the
 * response code, the field device status and the payload into one hex string, and writes it to a
 * receiveData element. ResponseType is typeof(HartProtocol), and this is what a resolver matches
 * against a device's protocol.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;

public class HartProtocolHandler : IRequestBuilder
{
	private readonly IDotNetWrapper dotNetWrapper;

	public static readonly XNamespace HartNamespace;

	public Type ResponseType { get; private set; }

	public HartProtocolHandler(IDotNetWrapper dotNetWrapper)
	{
		this.dotNetWrapper = dotNetWrapper;
		ResponseType = typeof(HartProtocol);
	}

	public RequestBase CreateRequest(string transferData, uint requestId)
	{
		try
		{
			// Single throws if there are zero or several sendData elements. The catch below wraps
			// that error, and every other parse error, as InvalidTransferData.
			XElement descendant = XElement.Parse(transferData).DescendantsAndSelf(HartNamespace + "sendData").Single();
			uint hartCommand = uint.Parse(TransferXmlHelper.GetRequiredAttribute(descendant, "COMMAND").Value);
			byte[] requestData = TransferXmlHelper.HexToBytes(TransferXmlHelper.GetRequiredAttribute(descendant, "REQUEST").Value);
			// Convert.ToByte throws OverflowException for a command above 255, and this is also
			// wrapped by the catch.
			return new HartRequestData(Convert.ToByte(hartCommand), requestData, requestId, 0u);
		}
		catch (Exception ex)
		{
			throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidTransferData, StatusType.Error, false), "Error parsing Hart Transfer Request", ex);
		}
	}

	public string ReadResponse(ResponseBase response)
	{
		HartResponseData hartResponseData = (HartResponseData)response;
		int payloadLength = 0;
		if (hartResponseData.ResponseData != null)
		{
			payloadLength = hartResponseData.ResponseData.Length;
		}
		// Two leading bytes hold the response code and the device status. For example, a 3-byte
		// payload gives 5 bytes, and BytesToHex turns them into 10 hex characters.
		byte[] replyBytes = new byte[payloadLength + 2];
		replyBytes[0] = hartResponseData.HartResponseCode;
		replyBytes[1] = hartResponseData.HartFieldDeviceStatus;
		if (payloadLength > 0)
		{
			dotNetWrapper.ArrayConstrainedCopy(hartResponseData.ResponseData, 0, replyBytes, 2, payloadLength);
		}
		string replyString = TransferXmlHelper.BytesToHex(replyBytes);
		return new XElement(HartNamespace + "receiveData", new XAttribute("COMMAND", hartResponseData.HartCommand), new XAttribute("REPLY", replyString)).ToString();
	}

	static HartProtocolHandler()
	{
		HartNamespace = "http://CYVOVAN/2012/FDI/PROFILE/HART";
	}
}

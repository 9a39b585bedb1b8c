using System;
using System.Xml;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents a communication channel hanlder.
    /// </summary>
    public interface ICommunicationChannelHandler : IDisposable
    {
        /// <summary>
        /// Initialize the server.
        /// </summary>
        /// <returns>FDI status code</returns>
        FdiStatusCode Initialize();

        /// <summary>
        /// Reset the server.
        /// </summary>
        /// <returns>FDI status code</returns>
        FdiStatusCode Reset();

        /// <summary>
        /// Scan the network.
        /// </summary>
        /// <param name="scanResult">Scan result</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Scan(out XmlElement scanResult);

        /// <summary>
        /// Reset scan the network.
        /// </summary>
        /// <returns>FDI status code</returns>
        FdiStatusCode ResetScan();

        /// <summary>
        /// Connect to device.
        /// </summary>
        /// <param name="communicationRelId">Communication relation Id</param>
        /// <param name="address">Unit Id</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Connect(byte[] communicationRelId, byte[] address);

        /// <summary>
        /// Disconnect device.
        /// </summary>
        /// <param name="communicationRelId">Communication relation Id</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Disconnect(byte[] communicationRelId);
       
        /// <summary>
        /// Transfer modbus requests.
        /// </summary>
        /// <param name="communicationRelId">Communication relation Id</param>
        /// <param name="header">Header</param>
        /// <param name="requestData">Request data</param>
        /// <param name="requestDataTypes">Request datatypes</param>
        /// <param name="responseDataTypes">Response datatypes</param>
        /// <param name="responseData">Response data</param>
        /// <param name="responseCodes">Response codes</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Transfer(byte[] communicationRelId, string header, byte[] requestData, EddDataTypeInfo[] requestDataTypes, EddDataTypeInfo[] responseDataTypes, out byte[] responseData, out byte[] responseCodes);
    }
}

using System;
using System.Xml;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents a communication server handler.
    /// </summary>
    public interface ICommunicationServerHandler : IDisposable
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
        /// <param name="channelID">Channel Id</param>
        /// <param name="scanResult">Scan Result</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Scan(Guid channelID, out XmlElement scanResult);

        /// <summary>
        /// Reset scan the network.
        /// </summary>
        /// <param name="channelID">Channel Id</param> 
        /// <returns>FDI status code</returns>
        FdiStatusCode ResetScan(Guid channelID);

        /// <summary>
        /// Connect to device.
        /// </summary>
        /// <param name="channelID">Channel Id</param>
        /// <param name="communicationRelId">Communication relation Id</param>
        /// <param name="address">Unit Id</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Connect(Guid channelID, byte[] communicationRelId, byte[] address);

        /// <summary>
        /// Disconnect device.
        /// </summary>
        /// <param name="channelID">Channel Id</param>
        /// <param name="communicationRelId">Communication relation Id</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Disconnect(Guid channelID, byte[] communicationRelId);

        /// <summary>
        /// Transfer modbus requests.
        /// </summary>
        /// <param name="channelID">Channel Id</param>
        /// <param name="communicationRelId">Communication relation Id</param>
        /// <param name="header">Header</param>
        /// <param name="requestData">Request data</param>
        /// <param name="requestDataTypes">Request datatypes</param>
        /// <param name="responseDataTypes">Response datatypes</param>
        /// <param name="responseData">Response data</param>
        /// <param name="responseCodes">Response codes</param>
        /// <returns>FDI status code</returns>
        FdiStatusCode Transfer(Guid channelID, byte[] communicationRelId, string header, byte[] requestData, EddDataTypeInfo[] requestDataTypes, EddDataTypeInfo[] responseDataTypes, out byte[] responseData, out byte[] responseCodes);

        /// <summary>
        /// Activate channel.
        /// </summary>
        /// <param name="channelID">Channel Id</param>
        void ActivateChannel(Guid channelID);

        /// <summary>
        /// Deactivate channel.
        /// </summary>
        /// <param name="channelID">Channel Id</param>
        void DeactivateChannel(Guid channelID);
    }
}

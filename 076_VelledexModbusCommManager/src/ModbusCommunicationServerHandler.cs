/*
 * Keeps one handler per configured Modbus channel, TCP or RTU, in two dictionaries keyed by
 * channel Guid, and routes Scan, ResetScan, Connect, Disconnect and Transfer to the handler for
 * the given channel. The constructor leaves the server Online, Initialize switches it to Operate
 * and activates every channel flagged active in the configuration, and the request methods refuse
 * to run unless the status is Operate. Reset resets the active channel handlers, drops both maps
 * and returns to Online, so Initialize must run again before further requests. Map properties lock
 * on a shared object, and Dispose disposes every handler and releases the maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.Modbus.Configuration;
using Velledex.Modbus.Common.Utils;
using System.Xml;
using System.IO;
using Velledex.Modbus.Common.Logger;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Implements the Modbus Communication Server
    /// </summary>
    public class ModbusCommunicationServerHandler : ICommunicationServerHandler, IDisposable
    {
        #region "Private Members"
        /// <summary>
        /// Online after construction, after Reset or after a failed Initialize; Operate once
        /// Initialize has started activating channels.
        /// </summary>
        ServerStatus _ServerStatus;
        ModbusConfiguration _ServerConfiguration;
        /// <summary>
        /// Lock object for the two map properties and for removals in DeactivateChannel; Dispose
        /// sets it to null last.
        /// </summary>
        object _CommunicationMapObject;
        /// <summary>
        /// GetCommunicationChannelHandler checks this map before the RTU map, so if a Guid appears
        /// in both, requests go to the TCP handler.
        /// </summary>
        private Dictionary<Guid, ModbusTCPIPCommunicationChannelHandler> _TcpCommunicationRelationIdMap;
        private Dictionary<Guid, ModbusRTUCommunicationChannelHandler> _RtuCommunicationRelationIdMap;
        #endregion

        #region "Protected Members"
        /// <summary>
        /// The lock covers only reading or replacing the reference; callers such as ActivateChannel
        /// add to the returned dictionary outside the lock.
        /// </summary>
        protected Dictionary<Guid, ModbusTCPIPCommunicationChannelHandler> TcpCommunicationRelationIdMap 
        { 
            get 
            {
                lock (this._CommunicationMapObject)
                {
                    return this._TcpCommunicationRelationIdMap;
                }
            } 
            set 
            {
                lock (this._CommunicationMapObject)
                {
                    this._TcpCommunicationRelationIdMap = value;
                }
            }
        }

        protected Dictionary<Guid, ModbusRTUCommunicationChannelHandler> RtuCommunicationRelationIdMap 
        {
            get
            {
                lock (this._CommunicationMapObject)
                {
                    return this._RtuCommunicationRelationIdMap;
                }
            }
            set
            {
                lock (this._CommunicationMapObject)
                {
                    this._RtuCommunicationRelationIdMap = value;
                }
            }
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serverConfiguration">config data</param>
        public ModbusCommunicationServerHandler(ModbusConfiguration serverConfiguration)
        {
            _ServerConfiguration = serverConfiguration;
            // Must be created before the map properties below are assigned, since their setters
            // lock on it and locking on null throws ArgumentNullException.
            _CommunicationMapObject = new object();
            TcpCommunicationRelationIdMap = new Dictionary<Guid, ModbusTCPIPCommunicationChannelHandler>();
            RtuCommunicationRelationIdMap = new Dictionary<Guid, ModbusRTUCommunicationChannelHandler>();
            this._ServerStatus = ServerStatus.Online;
        }
        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns>Success or Fail</returns>
        public FdiStatusCode Initialize()
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::Initialize(+)");

            // Maps are rebuilt only in the Online state, which is where Reset leaves them after
            // setting both to null.
            if (_ServerStatus == ServerStatus.Online)
            {
                if (TcpCommunicationRelationIdMap == null)
                {
                    TcpCommunicationRelationIdMap = new Dictionary<Guid, ModbusTCPIPCommunicationChannelHandler>();
                }
                if (RtuCommunicationRelationIdMap == null)
                {
                    RtuCommunicationRelationIdMap = new Dictionary<Guid, ModbusRTUCommunicationChannelHandler>();
                }
            }
            // Set before activation because ActivateChannel only creates handlers when the status
            // is Operate.
            this._ServerStatus = ServerStatus.Operate;
            try
            {

                // ActivateChannel catches and logs its own exceptions, so one failing channel does
                // not stop the loop; the outer catch handles failures of the iteration itself,
                // such as a null channel list.
                _ServerConfiguration.ModbusTCPChannel.ForEach(channelInfo =>
                {

                    if (channelInfo.TcpActivateChannel)
                    {
                        ActivateChannel(channelInfo.TcpChannelId);
                    }

                });

                _ServerConfiguration.ModbusRTUChannel.ForEach(channelInfo =>
                {

                    if (channelInfo.RtuActivateChannel)
                    {
                        ActivateChannel(channelInfo.RtuChannelId);
                    }

                });

            }
            catch (Exception e)
            {
                Logger.LogFatal("ModbusCommunicationServerHandler::Initialize", "Exception occured" + e.ToString());
                // Returning to Online makes the request methods refuse, but handlers activated
                // before the failure stay in the maps.
                this._ServerStatus = ServerStatus.Online;
                return new FdiStatusCode(InitializeServiceErrorCode.Failed);
            }

            Logger.LogInfo("ModbusCommunicationServerHandler::Initialize(-)");

            return new FdiStatusCode(InitializeServiceErrorCode.Success);
        }

        /// <summary>
        /// Reset
        /// </summary>
        /// <returns>Success or Fail</returns>
        public FdiStatusCode Reset()
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::Reset(+)");
            try
            {
                // Only channels flagged active are reset, and each handler's Reset result is
                // discarded, so this method reports Success even if a channel's reset failed.
                _ServerConfiguration.ModbusTCPChannel.ForEach(channelInfo =>
                {
                    if (channelInfo == null)
                    {
                        Logger.LogError("ModbusCommunicationServerHandler::Reset:Failed to Reset the channel channelinfo is null");
                    }
                    // For a null entry the error is logged, then this property access throws
                    // NullReferenceException, which the outer catch turns into Failed with the
                    // maps left in place.
                    if (channelInfo.TcpActivateChannel)
                    {
                        ICommunicationChannelHandler channelHandler = GetCommunicationChannelHandler(channelInfo.TcpChannelId);
                        if (channelHandler == null)
                        {
                            Logger.LogError("ModbusCommunicationServerHandler::Scan:Failed to scan the network, channel is null");
                            // Returning from the lambda skips only this channel; ForEach continues
                            // with the next one.
                            return;
                        }
                        FdiStatusCode code = channelHandler.Reset();
                    }
                });
                _ServerConfiguration.ModbusRTUChannel.ForEach(channelInfo =>
                {
                    if (channelInfo == null)
                    {
                        Logger.LogError("ModbusCommunicationServerHandler::Scan:Failed to scan the network, channelInfo is null");
                    }
                    if (channelInfo.RtuActivateChannel)
                    {
                        ICommunicationChannelHandler channelHandler = GetCommunicationChannelHandler(channelInfo.RtuChannelId);
                        if (channelHandler == null)
                        {
                            Logger.LogError("ModbusCommunicationServerHandler::Scan:Failed to scan the network, channel is null");
                            return;
                        }
                        FdiStatusCode code = channelHandler.Reset();
                    }
                });

            }
            catch (Exception e)
            {
                Logger.LogFatal("ModbusCommunicationServerHandler::Reset", "Exception occured" + e.ToString());
                return new FdiStatusCode(ResetServiceErrorCode.Failed);
            }

            // The fields are used directly, bypassing the locking properties; once they are null
            // every channel lookup returns null until Initialize rebuilds the maps.
            if (this._TcpCommunicationRelationIdMap != null)
            {
                this._TcpCommunicationRelationIdMap.Clear();
                this._TcpCommunicationRelationIdMap = null;
            }

            if (this._RtuCommunicationRelationIdMap != null)
            {
                this._RtuCommunicationRelationIdMap.Clear();
                this._RtuCommunicationRelationIdMap = null;
            }

            // Online makes Scan, ResetScan, Connect, Disconnect and Transfer refuse, and lets the
            // next Initialize recreate the maps.
            this._ServerStatus = ServerStatus.Online;
            Logger.LogInfo("ModbusCommunicationServerHandler::Reset(-)");

            return new FdiStatusCode(ResetServiceErrorCode.Success);
        }

        /// <summary>
        ///  Scan
        /// </summary>
        /// <param name="channelID">Channel id</param>
        /// <param name="scanResult">scan result</param>
        /// <returns>Success/Fail</returns>
        public FdiStatusCode Scan(Guid channelID, out XmlElement scanResult)
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::Scan(+)");
            // Assigned first so the out parameter has a value on the early-return and exception
            // paths.
            scanResult = null;
            // Any status other than Operate returns NotInitialized.
            if (_ServerStatus != ServerStatus.Operate)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Scan:Failed to perform scan, disconnect the device to perform the scan");
                return new FdiStatusCode(ScanServiceErrorCode.NotInitialized);
            }

            ICommunicationChannelHandler channelHandler = GetCommunicationChannelHandler(channelID);
            if (channelHandler == null)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Scan:Failed to scan the network, channel is null");
                // Unlike the other request methods, an unknown channel here throws
                // InvalidDataException instead of returning a status code.
                throw new InvalidDataException("Invalid SubDevice");
            }
            FdiStatusCode code = channelHandler.Scan(out scanResult);
            Logger.LogInfo("ModbusCommunicationServerHandler::Scan(-)");
            return code;
        }

        /// <summary>
        /// Looks in the TCP map first, then the RTU map; returns null when neither holds the Guid
        /// or when the maps are null after Reset.
        /// </summary>
        private ICommunicationChannelHandler GetCommunicationChannelHandler(Guid channelID)
        {
            ICommunicationChannelHandler channelHandler = null;
            if (TcpCommunicationRelationIdMap != null && TcpCommunicationRelationIdMap.ContainsKey(channelID))
            {
                return TcpCommunicationRelationIdMap[channelID];
            }
            else if (RtuCommunicationRelationIdMap != null && RtuCommunicationRelationIdMap.ContainsKey(channelID))
            {
                return RtuCommunicationRelationIdMap[channelID];
            }
            return channelHandler;
        }

        /// <summary>
        /// Reset scan the network
        /// </summary>
        /// <param name="channelID">Channel ID</param>
        public FdiStatusCode ResetScan(Guid channelID)
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::ResetScan(+)");
            // Not-Operate returns NotInitialized, while an unknown channel returns NotConnected.
            if (_ServerStatus != ServerStatus.Operate)
            {
                Logger.LogError("ModbusCommunicationServerHandler::ResetScan:Failed to perform ResetScan, ServerStatus is in Running State, disconnect the device to perform the ResetScan");
                return new FdiStatusCode(ResetScanServiceErrorCode.NotInitialized);
            }
            ICommunicationChannelHandler channelHandler = GetCommunicationChannelHandler(channelID);
            if (channelHandler == null)
            {
                Logger.LogError("ModbusCommunicationServerHandler::ResetScan:Failed to ResetScan the network, channel is null");
                return new FdiStatusCode(ResetScanServiceErrorCode.NotConnected);
            }
            Logger.LogInfo("ModbusCommunicationServerHandler::ResetScan(-)");
            return channelHandler.ResetScan();
        }

        /// <summary>
        /// Connect
        /// </summary>
        /// <param name="channelID">Channel id</param>
        /// <param name="communicationRelId">Comm Relationship ID</param>
        /// <param name="address">address</param>
        /// <returns></returns>
        public FdiStatusCode Connect(Guid channelID, byte[] communicationRelId, byte[] address)
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::Connect(+)");
            // Both a wrong server status and an unknown channel return FailedCancelled, so the
            // caller cannot tell the two cases apart from the code alone.
            if (_ServerStatus != ServerStatus.Operate)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Connect:Failed to Connect Device, ServerStatus is in Running State");
                return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
            }
            ICommunicationChannelHandler channelHandler = GetCommunicationChannelHandler(channelID);
            if (channelHandler == null)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Connect:Failed to Connect the device, channel is null");
                return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
            }
            Logger.LogInfo("ModbusCommunicationServerHandler::Connect(-)");
            return channelHandler.Connect(communicationRelId, address);
        }

        /// <summary>
        /// Disconnect
        /// </summary>
        /// <param name="channelID">channel id</param>
        /// <param name="communicationRelId">communication realtion id</param>
        /// <returns>success or fail</returns>
        public FdiStatusCode Disconnect(Guid channelID, byte[] communicationRelId)
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::Disconnect(+)");
            // A wrong status and an unknown channel both map to NoExistingComm.
            if (_ServerStatus != ServerStatus.Operate)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Disconnect:Failed to perform scan, device is already disconnected");
                return new FdiStatusCode(DisconnectServiceErrorCode.NoExistingComm);
            }
            ICommunicationChannelHandler channelHandler = GetCommunicationChannelHandler(channelID);
            if (channelHandler == null)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Disconnect:Failed to Disconnect the device, channel is null");
                return new FdiStatusCode(DisconnectServiceErrorCode.NoExistingComm);
            }
            Logger.LogInfo("ModbusCommunicationServerHandler::Disconnect(-)");
            return channelHandler.Disconnect(communicationRelId);
        }

        /// <summary>
        /// Transfer
        /// </summary>
        /// <param name="channelID">Channel ID</param>
        /// <param name="communicationRelId">Communication Relationship ID</param>
        /// <param name="header">Transfer Header data</param>
        /// <param name="requestData">Request data</param>
        /// <param name="requestDataTypes">Request data type</param>
        /// <param name="responseDataTypes">Response data type</param>
        /// <param name="responseData">Response data</param>
        /// <param name="responseCodes">Response codes</param>
        /// <returns>Success/fail</returns>
        public FdiStatusCode Transfer(Guid channelID, byte[] communicationRelId, string header, byte[] requestData, EddDataTypeInfo[] requestDataTypes, EddDataTypeInfo[] responseDataTypes, out byte[] responseData, out byte[] responseCodes)
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::Transfer(+)");
            // Both out arrays are nulled up front because C# requires out parameters to be
            // assigned before any return.
            responseData = null;
            responseCodes = null;
            // Wrong status and unknown channel both return NoExistingComRelation; otherwise the
            // handler's own result and output arrays are passed through unchanged.
            if (_ServerStatus != ServerStatus.Operate)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Transfer:Failed to perform transfer, connect the device to perform the transfer");
                return new FdiStatusCode(TransferServiceErrorCode.NoExistingComRelation);
            }
            ICommunicationChannelHandler channelHandler = GetCommunicationChannelHandler(channelID);
            if (channelHandler == null)
            {
                Logger.LogError("ModbusCommunicationServerHandler::Transfer:Failed to transfer, channel is null");
                return new FdiStatusCode(TransferServiceErrorCode.NoExistingComRelation);
            }
            Logger.LogInfo("ModbusCommunicationServerHandler::Transfer(-)");
             return channelHandler.Transfer(communicationRelId, header, requestData, requestDataTypes, responseDataTypes, out responseData, out responseCodes);
        }

        /// <summary>
        /// ActivateChannel
        /// </summary>
        /// 

        public void ActivateChannel(Guid channelID)
        {
            Logger.LogInfo("ModbusCommunicationServerHandler::ActivateChannel:(+)");
            try
            {
                // A Guid is skipped if a TCP handler already exists for it or the server is not in
                // Operate; repeated calls for the same channel therefore create no duplicates.
                if (!this.TcpCommunicationRelationIdMap.ContainsKey(channelID)
                   && this._ServerStatus == ServerStatus.Operate)
                {
                    Logger.LogInfo($"ModbusCommunicationServerHandler::ActivateChannel:Channel Activated,ChannelID=>{channelID}");
                    // The Guid is searched in the TCP configuration here and again in the RTU
                    // configuration below, so a Guid present in both lists gets one handler of
                    // each kind.
                    ModbusTCPChannel tcpChannelconfig = _ServerConfiguration.ModbusTCPChannel.Find(s => s.TcpChannelId == channelID);
                    if (tcpChannelconfig != null)
                    {
                        ModbusTCPIPCommunicationChannelHandler newHandler = new ModbusTCPIPCommunicationChannelHandler(tcpChannelconfig, channelID);

                        if (newHandler != null)
                        {
                            // The handler is added before Initialize runs, so if Initialize
                            // throws, the exception is logged by the catch below and the handler
                            // stays in the map.
                            TcpCommunicationRelationIdMap.Add(channelID, newHandler);
                            newHandler.Initialize();
                        }
                    }
                }

                // After Reset has nulled the maps, ContainsKey throws NullReferenceException,
                // which the catch below logs, so no handler is created.
                if (!this.RtuCommunicationRelationIdMap.ContainsKey(channelID)
                && this._ServerStatus == ServerStatus.Operate)
                {
                    ModbusRTUChannel rtuChannelconfig = _ServerConfiguration.ModbusRTUChannel.Find(s => s.RtuChannelId == channelID);
                    if (rtuChannelconfig != null)
                    {
                        ModbusRTUCommunicationChannelHandler newHandler = new ModbusRTUCommunicationChannelHandler(rtuChannelconfig, channelID);
                        if (newHandler != null)
                        {
                            RtuCommunicationRelationIdMap.Add(channelID, newHandler);
                            newHandler.Initialize();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusCommunicationServerHandler:ActivateChannel:Failed to Activate the channel", ex);
            }
            finally
            {
                Logger.LogInfo("ModbusCommunicationServerHandler::ActivateChannel:(-)");
            }
        }

        /// <summary>
        /// DectivateChannel
        /// </summary>
        /// <param name="channelID"></param>
        public void DeactivateChannel(Guid channelID)
        {

            try
            {
                Logger.LogInfo("ModbusCommunicationServerHandler::DeactivateChannel:(+)");
                ModbusTCPIPCommunicationChannelHandler channel;
                // The lookup runs outside the lock, while the removal and Dispose run inside it;
                // an RTU handler is only looked for when no TCP handler exists for the Guid.
                TcpCommunicationRelationIdMap.TryGetValue(channelID, out channel);
                // An unknown Guid matches neither map and nothing happens beyond the log lines.
                if (channel != null)
                {
                    lock (_CommunicationMapObject)
                    {
                        TcpCommunicationRelationIdMap.Remove(channelID);
                        channel.Dispose();
                    }

                }
                else
                {
                    ModbusRTUCommunicationChannelHandler cHandler;
                    RtuCommunicationRelationIdMap.TryGetValue(channelID, out cHandler);
                    if (cHandler != null)
                    {
                        lock (_CommunicationMapObject)
                        {
                            RtuCommunicationRelationIdMap.Remove(channelID);
                            cHandler.Dispose();
                        }
                    }

                }

            }
            catch (Exception ex)
            {

                // Exceptions, including those from null maps after Reset or Dispose, are logged
                // and not rethrown.
                Logger.Exception("ModbusCommunicationServerHandler:DeactivateChannel:Failed to Deactivate the channel", ex);

            }
            Logger.LogInfo("ModbusCommunicationServerHandler::DeactivateChannel:(-)");

        }

        //Dispose

        public void Dispose()
        {
            // Dispose irrevocable resources 
            // 1st parameter is true as it is disposable
            Dispose(true);
            // Starts garbage collector after object is disposed
            GC.Collect();
        }
        /// <summary>
        /// The map properties used below lock on the shared object, which is why that object is
        /// nulled only at the very end.
        /// </summary>
        protected void Dispose(bool isDisposable)
        {
            if (isDisposable == true)
            {
                // Dispose the channel handlers
                if (this.TcpCommunicationRelationIdMap != null)
                {

                    // Handlers are disposed from a copied list rather than from the dictionary's
                    // live value collection, then the map is cleared and set to null through the
                    // locking setter.
                    this.TcpCommunicationRelationIdMap
                        ?.Values
                        ?.ToList()
                        ?.ForEach(channel => 
                        { 
                            channel?.Dispose(); 
                        });
                    this.TcpCommunicationRelationIdMap?.Clear();
                    this.TcpCommunicationRelationIdMap = null;
                }
                if (this.RtuCommunicationRelationIdMap != null)
                {
                    this.RtuCommunicationRelationIdMap
                        ?.Values
                        ?.ToList()
                        ?.ForEach(channel => 
                        { 
                            channel?.Dispose(); 
                        });
                    this.RtuCommunicationRelationIdMap?.Clear();
                    this.RtuCommunicationRelationIdMap = null;
                }
                // Must stay after the map releases above; from here on any access through the map
                // properties throws ArgumentNullException from the lock.
                this._CommunicationMapObject = null;
                this._ServerConfiguration = null;
            }

        }

    }
    #endregion
}

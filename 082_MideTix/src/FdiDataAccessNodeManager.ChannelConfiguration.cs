/*
 * Keeps two copies of the Modbus channel settings in step and exposes them as OPC UA variables: a
 * list-based channel configuration that is encrypted to disk, and per-parameter arrays in
 * _ServerConfigurations, where slot i holds channel i. LoadConfiguration decrypts the file, copies
 * each stored channel into its slot, then pushes those arrays into the address-space variables
 * through OnConfigurationWrite. After that, UpdateChannelConfiguration copies the arrays back onto
 * the channel objects and saves. OnConfigurationRead answers client reads from the same arrays, so
 * each configuration variable carries one array covering every channel. GetChannel,
 * ToEddDataTypeInfo and ValidateInputArguments are lookup and checking helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.CommManager;
using Velledex.Modbus.Configuration;
using Opc.Ua;
using OPC.UA.UServer;

namespace MideTix
{
    public partial class FdiDataAccessNodeManager : DataAccessNodeManager
    {
        /// <summary>
        /// Copies each slot of the server parameter arrays onto the channel object whose id matches
        /// that slot's parameter id, TCP first and then RTU. The save in the finally block runs
        /// whether or not the copy threw, so a failure partway through still persists whatever was
        /// already assigned.
        /// </summary>
        private void UpdateChannelConfiguration()
        {
            try
            {
                // Walks every supported slot, not just the channels stored in the list, so each
                // parameter array must hold at least MAX_CHANNEL_COUNT_SUPPORTED entries or the
                // indexer throws into the catch below.
                for (int i = 0; i < ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED; i++)
                {
                    // The match is by id, not by list position, so a slot lines up with its
                    // channel even if the list order differs from the slot order.
                    ModbusTCPChannel frameworkChannelInfo = _ChannelConfigurations.ModbusTCPChannel.Find(c => c.TcpChannelId == _ServerConfigurations.TcpParameterSet.TcpParameterID[i]);

                    // A slot whose id matches no stored channel gets a fresh ModbusTCPChannel that
                    // only this iteration holds.
                    if (frameworkChannelInfo == null)
                    {
                        frameworkChannelInfo = new ModbusTCPChannel();
                    }
                    frameworkChannelInfo.TcpIPAddress = _ServerConfigurations.TcpParameterSet.TcpIPAddress[i];
                    frameworkChannelInfo.TcpServerPort = _ServerConfigurations.TcpParameterSet.TcpServerPort[i];
                    frameworkChannelInfo.TcpConnectTimeout = _ServerConfigurations.TcpParameterSet.TcpConnectTimeout[i];
                    frameworkChannelInfo.TcpRequestTimeout = _ServerConfigurations.TcpParameterSet.TcpRequestTimeout[i];
                    frameworkChannelInfo.TcpRetry = _ServerConfigurations.TcpParameterSet.TcpRetry[i];
                    frameworkChannelInfo.TcpInterRequestDelay = _ServerConfigurations.TcpParameterSet.TcpInterRequestDelay[i];
                    frameworkChannelInfo.TcpRtuConverter = _ServerConfigurations.TcpParameterSet.TcpRtuConverter[i];
                    frameworkChannelInfo.TcpActivateChannel = _ServerConfigurations.TcpParameterSet.TcpActivateChannel[i];
                    frameworkChannelInfo.TcpScanRangeStart = _ServerConfigurations.TcpParameterSet.TcpScanRangeStart[i];
                    frameworkChannelInfo.TcpScanRangeEnd = _ServerConfigurations.TcpParameterSet.TcpScanRangeEnd[i];
                }
                for (int i = 0; i < ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED; i++)
                {
                    // Same id-based lookup as the TCP loop, keyed on the RTU parameter ids.
                    ModbusRTUChannel frameworkChannelInfo = _ChannelConfigurations.ModbusRTUChannel.Find(c => c.RtuChannelId == _ServerConfigurations.RtuParameterSet.RtuParameterID[i]);

                    if (frameworkChannelInfo == null)
                    {
                        frameworkChannelInfo = new ModbusRTUChannel();
                    }
                    frameworkChannelInfo.RtuComPort = _ServerConfigurations.RtuParameterSet.RtuComPort[i];
                    frameworkChannelInfo.RtuBaudRate = _ServerConfigurations.RtuParameterSet.RtuBaudRate[i];
                    frameworkChannelInfo.RtuParityBit = _ServerConfigurations.RtuParameterSet.RtuParityBit[i];
                    frameworkChannelInfo.RtuStopBit = _ServerConfigurations.RtuParameterSet.RtuStopBit[i];
                    frameworkChannelInfo.RtuConnectTimeout = _ServerConfigurations.RtuParameterSet.RtuConnectTimeout[i];
                    frameworkChannelInfo.RtuRequestTimeout = _ServerConfigurations.RtuParameterSet.RtuRequestTimeout[i];
                    frameworkChannelInfo.RtuRetry = _ServerConfigurations.RtuParameterSet.RtuRetry[i];
                    frameworkChannelInfo.RtuScanRangeStart = _ServerConfigurations.RtuParameterSet.RtuScanRangeStart[i];
                    frameworkChannelInfo.RtuScanRangeEnd = _ServerConfigurations.RtuParameterSet.RtuScanRangeEnd[i];
                    frameworkChannelInfo.RtuActivateChannel = _ServerConfigurations.RtuParameterSet.RtuActivateChannel[i];
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("FdiDataAccessNodeManager::Failed to update the channel configuration for the modified values" + ex.Message);
            }
            finally
            {
                // Persists _ChannelConfigurations after both loops, or after the logged exception,
                // through SaveConfiguration's own error handling.
                SaveConfiguration();
            }
        }
        /// <summary>
        /// Read handler for the configuration variables: it fills values and errors at the position
        /// of each requested node. Entries that match no case, or that are skipped, are left as the
        /// caller supplied them. Any exception is logged and swallowed, so later entries in the
        /// request stay unfilled.
        /// </summary>
        private void OnConfigurationRead(IList<ReadValueId> nodesToRead, IList<DataValue?> values, IList<ServiceResult?> errors)
        {
            try
            {
                foreach (ReadValueId? nodeToRead in nodesToRead)
                {
                    // Guards the Identifier.ToString() used by the switch; null or identifier-less
                    // requests are passed over rather than failing the whole read.
                    if (nodeToRead == null || nodeToRead.NodeId == null || nodeToRead.NodeId.Identifier == null)
                    {
                        continue;
                    }

                    // Only the Value attribute is answered here; requests for other attributes
                    // keep whatever the caller already placed in their slots.
                    if (nodeToRead.AttributeId != Attributes.Value)
                    {
                        continue;
                    }

                    // IndexOf returns the first position whose entry equals this one, which is the
                    // slot the results are written to.
                    int index = nodesToRead.IndexOf(nodeToRead);

                    // The identifier's string form is compared against the NodeIds string
                    // constants, so a numeric or string identifier with the same text lands in the
                    // same case.
                    switch (nodeToRead.NodeId.Identifier.ToString())
                    {
                        case NodeIds.IP_ADDRESS_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            // The whole per-channel array is returned, not a single channel's
                            // value, and the timestamp is the local DateTime.Now.
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpIPAddress, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.SERVER_PORT_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpServerPort, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_CONNECT_TIMEOUT_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpConnectTimeout, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_REQUEST_TIMEOUT_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpRequestTimeout, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_RETRY_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpRetry, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_INTER_REQUEST_DELAY_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpInterRequestDelay, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_SCAN_START_RANGE_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpScanRangeStart, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_SCAN_END_RANGE_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpScanRangeEnd, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_TO_RTU_CONVERTER_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpRtuConverter, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.TCP_ACTIVATE_CHANNEL_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.TcpParameterSet.TcpActivateChannel, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.COM_PORT_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuComPort, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.BAUD_RATE_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuBaudRate, StatusCodes.Good, DateTime.Now);
                            break;
                        case NodeIds.PARITY_NODE_ID:
                            // Parity is sent as a byte array of the enum's numeric values; for
                            // example [Parity.Even, Parity.None] reads back as {2, 0}.
                            byte[] rtuParityBit = ConvertEnumToByte(_ServerConfigurations.RtuParameterSet.RtuParityBit);
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(new Variant(rtuParityBit), StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.STOP_BITS_NODE_ID:
                            // The stop-bits overload returns object, so the Variant is built from
                            // the runtime byte[] it holds; [StopBits.One, StopBits.Two] becomes
                            // {1, 2}.
                            object stopBit = ConvertEnumToByte(_ServerConfigurations.RtuParameterSet.RtuStopBit);
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(new Variant(stopBit), StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.RTU_SCAN_END_RANGE_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuScanRangeEnd, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.RTU_SCAN_START_RANGE_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuScanRangeStart, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.RTU_CONNECT_TIMEOUT_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuConnectTimeout, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.RTU_REQUEST_TIMEOUT_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuRequestTimeout, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.RTU_RETRY_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuRetry, StatusCodes.Good, DateTime.Now);
                            break;

                        case NodeIds.RTU_ACTIVATE_CHANNEL_NODE_ID:
                            errors[index] = new ServiceResult(StatusCodes.Good);
                            values[index] = new DataValue(_ServerConfigurations.RtuParameterSet.RtuActivateChannel, StatusCodes.Good, DateTime.Now);
                            break;

                        // Unrecognised node ids are left for other handling, with their values and
                        // errors untouched.
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at exception level; the caller receives no indication beyond the slots
                // that were not filled.
                Logger.Exception("FdiDataAccessNodeManager::OnConfigurationRead:Error occured during ConfigurationRead", ex);
            }
        }

        /// <summary>
        /// Converts each extension object into an EddDataTypeInfo by reading two 32-bit integers
        /// from its byte body: the variable type at offset 0 and the size at offset 4. Any entry
        /// with a non-byte[] body or a type that does not parse makes the whole call return null,
        /// discarding entries already converted. An empty input yields an empty array.
        /// </summary>
        private EddDataTypeInfo[] ToEddDataTypeInfo(ExtensionObject[] extensionObjects)
        {
            List<EddDataTypeInfo> eddDataTypeInfos = new List<EddDataTypeInfo>();

            foreach (var eddExtObject in extensionObjects)
            {
                var eddDataTypeInfo = new EddDataTypeInfo();
                // The as-cast yields null both for a missing body and for a body of any other
                // type, and both take the same rejection path.
                var body = eddExtObject.Body as byte[];

                if (body == null)
                {
                    Logger.LogError("NodeManager:ToEddDataTypeInfo:Unable to process conversion, extension body object is invalid, returning null");
                    return null;
                }
                EddVariableType result;
                // BitConverter uses the machine's byte order; on a little-endian host the body
                // {2,0,0,0,4,0,0,0} gives type 2 and, below, size 4. A body shorter than 8 bytes
                // makes BitConverter throw, and this method does not catch it.
                var typeValue = BitConverter.ToInt32(body, 0);

                // The integer is round-tripped through its decimal string so Enum.TryParse can map
                // it to EddVariableType.
                if (!Enum.TryParse<EddVariableType>(typeValue.ToString(), out result))
                {
                    Logger.LogError("NodeManager:ToEddDataTypeInfo:Unable to retrive the EddVariable Type for the value " + typeValue.ToString() + ", return null");
                    return null;
                }
                eddDataTypeInfo.EddDataType = result;
                var size = BitConverter.ToInt32(body, 4);
                eddDataTypeInfo.Size = size;
                eddDataTypeInfos.Add(eddDataTypeInfo);
            }

            // Order matches the input order, one result per extension object.
            return eddDataTypeInfos.ToArray();
        }

        /// <summary>
        /// Startup load: reads the encrypted configuration file if present, mirrors its channels
        /// into the server parameter arrays, trims each channel list to the supported maximum, then
        /// publishes and re-saves. The finally block guarantees a non-null _ChannelConfigurations
        /// and runs OnConfigurationWrite before UpdateChannelConfiguration. The address-space
        /// variables therefore show the loaded values before the channel objects are rewritten from
        /// the arrays and saved.
        /// </summary>
        private void LoadConfiguration()
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::LoadConfiguration:(+)");
                var xmlFilePath = GetConfigurationPath();

                // An empty path is only logged; File.Exists returns false for it, so the method
                // falls through to whatever _ChannelConfigurations already holds.
                if (string.IsNullOrEmpty(xmlFilePath))
                {
                    Logger.LogError("FdiDataAccessNodeManager: LoadConfiguration : xmlFilePath is null");
                }

                try
                {
                    if (File.Exists(xmlFilePath))
                    {
                        // Xml File Exists
                        var fileData = EncryptDecryptXML.DecryptData(xmlFilePath, typeof(ModbusConfiguration));

                        // A null decrypt result leaves the previous _ChannelConfigurations in
                        // place rather than clearing it.
                        if (fileData != null)
                        {
                            _ChannelConfigurations = (ModbusConfiguration)fileData;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError("FdiDataAccessNodeManager: LoadConfiguration: Deserialize failed for the file at the path :" + xmlFilePath + " , " + ex.Message);

                    // A file that fails to decrypt or deserialize is deleted, so the next
                    // SaveConfiguration writes a fresh file from the in-memory configuration.
                    if (File.Exists(xmlFilePath))
                    {
                        File.Delete(xmlFilePath);
                    }
                }

                // If no file was loaded and _ChannelConfigurations is still null, this dereference
                // throws to the outer catch, and the finally block then creates an empty
                // configuration.
                var channelCount = _ChannelConfigurations.ModbusTCPChannel.Count;
                Logger.LogInfo($"channel count is{channelCount}");

                // The bound is captured before the loop, so the list replacement in the else
                // branch does not shorten the loop.
                for (var channelIndex = 0; channelIndex < channelCount; channelIndex++)
                {
                    // Stored channel n fills slot n; ModbusAddress is copied here, although
                    // UpdateChannelConfiguration does not write it back onto the channel.
                    if (channelIndex < ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED)
                    {
                        var channelId = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpChannelId;
                        _ServerConfigurations.TcpParameterSet.TcpParameterID[channelIndex] = channelId;
                        _ServerConfigurations.TcpParameterSet.TcpActivateChannel[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpActivateChannel;
                        _ServerConfigurations.TcpParameterSet.TcpIPAddress[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpIPAddress;
                        _ServerConfigurations.TcpParameterSet.TcpServerPort[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpServerPort;
                        _ServerConfigurations.TcpParameterSet.TcpConnectTimeout[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpConnectTimeout;
                        _ServerConfigurations.TcpParameterSet.TcpRequestTimeout[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpRequestTimeout;
                        _ServerConfigurations.TcpParameterSet.TcpRetry[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpRetry;
                        _ServerConfigurations.TcpParameterSet.TcpInterRequestDelay[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpInterRequestDelay;
                        _ServerConfigurations.TcpParameterSet.ModbusAddress[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].ModbusAddress;
                        _ServerConfigurations.TcpParameterSet.TcpRtuConverter[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpRtuConverter;
                        _ServerConfigurations.TcpParameterSet.TcpScanRangeStart[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpScanRangeStart;
                        _ServerConfigurations.TcpParameterSet.TcpScanRangeEnd[channelIndex] = _ChannelConfigurations.ModbusTCPChannel[channelIndex].TcpScanRangeEnd;
                    }
                    else
                    {
                        // Runs once for every index at or past the limit. With a limit of 4 and 6
                        // stored channels, indices 0 to 3 fill slots; at index 4 the list is cut
                        // to its first 4 entries, and at index 5 the same 4 are taken again.
                        List<ModbusTCPChannel> lstModbusTCPChannel = new List<ModbusTCPChannel>();

                        for (int index = 0; index < ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED; index++)
                        {
                            lstModbusTCPChannel.Add(_ChannelConfigurations.ModbusTCPChannel[index]);
                        }
                        _ChannelConfigurations.ModbusTCPChannel.Clear();
                        _ChannelConfigurations.ModbusTCPChannel = lstModbusTCPChannel;
                    }
                }
                // Read after the TCP handling, so a failure there skips the RTU copy and goes
                // straight to the catch and finally blocks.
                var rtuChannelCount = _ChannelConfigurations.ModbusRTUChannel.Count;

                for (var channelIndex = 0; channelIndex < rtuChannelCount; channelIndex++)
                {
                    if (channelIndex < ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED)
                    {
                        var channelId = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuChannelId;
                        _ServerConfigurations.RtuParameterSet.RtuParameterID[channelIndex] = channelId;
                        _ServerConfigurations.RtuParameterSet.RtuActivateChannel[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuActivateChannel;
                        _ServerConfigurations.RtuParameterSet.RtuComPort[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuComPort;
                        _ServerConfigurations.RtuParameterSet.RtuBaudRate[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuBaudRate;
                        _ServerConfigurations.RtuParameterSet.RtuParityBit[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuParityBit;
                        _ServerConfigurations.RtuParameterSet.RtuStopBit[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuStopBit;
                        _ServerConfigurations.RtuParameterSet.RtuConnectTimeout[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuConnectTimeout;
                        _ServerConfigurations.RtuParameterSet.RtuRequestTimeout[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuRequestTimeout;
                        _ServerConfigurations.RtuParameterSet.RtuRetry[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuRetry;
                        _ServerConfigurations.RtuParameterSet.RtuScanRangeStart[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuScanRangeStart;
                        _ServerConfigurations.RtuParameterSet.RtuScanRangeEnd[channelIndex] = _ChannelConfigurations.ModbusRTUChannel[channelIndex].RtuScanRangeEnd;
                    }
                    else
                    {
                        List<ModbusRTUChannel> lstModbusRTUChannel = new List<ModbusRTUChannel>();

                        for (int index = 0; index < ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED; index++)
                        {
                            lstModbusRTUChannel.Add(_ChannelConfigurations.ModbusRTUChannel[index]);
                        }
                        _ChannelConfigurations.ModbusRTUChannel.Clear();
                        _ChannelConfigurations.ModbusRTUChannel = lstModbusRTUChannel;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::LoadConfiguration:Error occured during LoadConfiguration", ex);
            }
            finally
            {
                // Ensures the later calls, and every other user of _ChannelConfigurations, never
                // see null after loading.
                if (_ChannelConfigurations == null)
                {
                    _ChannelConfigurations = new ModbusConfiguration();
                }
                // Publishes the arrays to the variables first; UpdateChannelConfiguration then
                // copies them onto the channel objects and saves.
                OnConfigurationWrite();
                UpdateChannelConfiguration();
                Logger.LogInfo("FdiDataAccessNodeManager::LoadConfiguration:(-)");
            }
        }

        /// <summary>
        /// Maps a node id string to a channel id by checking whether the id contains a channel's
        /// name. Guid.Empty is returned when no marker or name matches, or when the configuration
        /// or its lists are null.
        /// </summary>
        private Guid GetChannel(string nodeId)
        {
            Guid channelId = Guid.Empty;
            // The marker includes a trailing space, so only ids that carry it followed by a space
            // are searched against RTU channel names.
            if (nodeId.Contains("MBRTUChannel "))
            {
                _ChannelConfigurations?.ModbusRTUChannel?.ForEach(delegate (ModbusRTUChannel channelInfo)
                {
                    // ForEach does not stop at the first hit, so the last matching channel in the
                    // list wins; with names "Channel 1" and "Channel 10", an id containing
                    // "Channel 10" matches both.
                    if (nodeId.Contains(channelInfo.RtuChannelName))
                    {
                        channelId = channelInfo.RtuChannelId;
                    }
                });
            }
            // Checked after the RTU search, so an id containing both markers ends up with the TCP
            // channel's id when one matches.
            if (nodeId.Contains("MBTCPChannel "))
            {
                _ChannelConfigurations?.ModbusTCPChannel?.ForEach(delegate (ModbusTCPChannel channelInfo)
                {
                    if (nodeId.Contains(channelInfo.TcpChannelName))
                    {
                        channelId = channelInfo.TcpChannelId;
                    }
                });
            }
            return channelId;
        }
        /// <summary>
        /// Writes _ChannelConfigurations to the configuration path through
        /// EncryptDecryptXML.EncryptData. Failures are logged and never thrown: the inner catch
        /// covers encryption, the outer one covers path resolution such as directory creation.
        /// </summary>
        private void SaveConfiguration()
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::SaveConfiguration:(+)");
                var fullFileName = GetConfigurationPath();

                try
                {
                    //Encrypt data and save
                    EncryptDecryptXML.EncryptData(fullFileName, _ChannelConfigurations);
                    // Logged after EncryptData returns without throwing; the message carries no
                    // count.
                    Logger.LogInfo("FdiDataAccessNodeManager::SaveConfiguration:Number of Modbus Channel saved");
                }
                catch (Exception ex)
                {
                    Logger.LogError("FdiDataAccessNodeManager: SaveConfiguration: Encryption failed for the file at the path :" + fullFileName + " , " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::SaveConfiguration:Error occured during SaveConfiguration", ex);
            }
            finally
            {
                Logger.LogInfo("FdiDataAccessNodeManager::SaveConfiguration:(-)");
            }
        }

        /// <summary>
        /// Builds the configuration file path under the common application data folder and creates
        /// the folder if it is missing, so callers can read or write immediately. A directory
        /// creation failure throws to the caller.
        /// </summary>
        private string GetConfigurationPath()
        {
            Logger.LogInfo("FdiDataAccessNodeManager::GetConfigurationPath(+)");
            // The subfolder is appended with backslash separators, which assumes Windows-style
            // paths.
            string configurationFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Velledex\\Modbus FDI Comm Server\\Configuration";

            if (string.IsNullOrEmpty(configurationFolder))
            {
                return string.Empty;
            }
            if (!System.IO.Directory.Exists(configurationFolder))
            {
                System.IO.Directory.CreateDirectory(configurationFolder);
                Logger.LogInfo("directory created");
            }
            Logger.LogInfo("FdiDataAccessNodeManager::GetConfigurationPath(-)");
            if (!string.IsNullOrEmpty(configurationFolder))
            {
                // Every load and save uses this same file name, which keeps LoadConfiguration and
                // SaveConfiguration pointed at one file.
                return Path.Combine(configurationFolder, @"Configuration.xml");
            }
            return string.Empty;
        }

        /// <summary>
        /// Pushes the current server parameter arrays into the address-space variables named in the
        /// fixed id list and signals each updated node. Ids whose variable is not found are
        /// skipped. Exceptions are logged and stop the remaining updates.
        /// </summary>
        private void OnConfigurationWrite()
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::OnConfigurationWrite(+)");
                // The fixed list of configuration variable ids to refresh; only these nodes are
                // updated, in this order.
                string[] nodes = { "7012", "7013", "7030", "7031", "7014", "7015", "7016", "7017", "7010", "7021", "7022", "7023", "7024", "7029", "7028", "7025", "7026", "7027", "7020", "7019" };

                foreach (string node in nodes)
                {
                    // GetVariableNode returning null means the variable is absent from the address
                    // space, and that id is skipped without logging.
                    BaseVariableState variableNode = GetVariableNode(node);

                    if (variableNode != null)
                    {
                        switch (node)
                        {
                            case NodeIds.IP_ADDRESS_NODE_ID:
                                // Each variable receives the full per-channel array for its
                                // parameter, the same shape that OnConfigurationRead returns.
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpIPAddress);
                                break;

                            case NodeIds.SERVER_PORT_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpServerPort);
                                break;

                            case NodeIds.TCP_CONNECT_TIMEOUT_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpConnectTimeout);
                                break;

                            case NodeIds.TCP_REQUEST_TIMEOUT_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpRequestTimeout);
                                break;

                            case NodeIds.TCP_RETRY_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpRetry);
                                break;

                            case NodeIds.TCP_INTER_REQUEST_DELAY_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpInterRequestDelay);
                                break;

                            case NodeIds.TCP_TO_RTU_CONVERTER_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpRtuConverter);
                                break;

                            case NodeIds.TCP_SCAN_START_RANGE_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpScanRangeStart);
                                break;

                            case NodeIds.TCP_SCAN_END_RANGE_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpScanRangeEnd);
                                break;

                            case NodeIds.TCP_ACTIVATE_CHANNEL_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.TcpParameterSet.TcpActivateChannel);
                                break;

                            case NodeIds.COM_PORT_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuComPort);
                                break;

                            case NodeIds.BAUD_RATE_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuBaudRate);
                                break;

                            case NodeIds.PARITY_NODE_ID:
                                // Parity and stop bits are stored as byte arrays of their numeric
                                // enum values, matching what reads return.
                                byte[] rtuParityBit = ConvertEnumToByte(_ServerConfigurations.RtuParameterSet.RtuParityBit);
                                variableNode.Value = new Variant(rtuParityBit);
                                break;

                            case NodeIds.STOP_BITS_NODE_ID:
                                object stopBit = ConvertEnumToByte(_ServerConfigurations.RtuParameterSet.RtuStopBit);
                                variableNode.Value = new Variant(stopBit);
                                break;

                            case NodeIds.RTU_SCAN_END_RANGE_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuScanRangeEnd);
                                break;

                            case NodeIds.RTU_SCAN_START_RANGE_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuScanRangeStart);
                                break;

                            case NodeIds.RTU_CONNECT_TIMEOUT_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuConnectTimeout);
                                break;

                            case NodeIds.RTU_REQUEST_TIMEOUT_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuRequestTimeout);
                                break;

                            case NodeIds.RTU_RETRY_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuRetry);
                                break;

                            case NodeIds.RTU_ACTIVATE_CHANNEL_NODE_ID:
                                variableNode.Value = new Variant(_ServerConfigurations.RtuParameterSet.RtuActivateChannel);
                                break;

                            default:
                                break;
                        }

                        // Clearing the change masks reports the new value to whatever is watching
                        // this node; the false argument leaves child nodes alone. An id that
                        // matches no case still reaches this call.
                        variableNode.ClearChangeMasks(Server.DefaultSystemContext, false);
                    }
                }
                Logger.LogInfo("FdiDataAccessNodeManager::OnConfigurationWrite(-)");
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::OnConfigurationWrite:Error occured during OnConfigurationWrite", ex);
            }
        }

        /// <summary>
        /// Returns a byte[] typed as object, one byte per stop-bits entry, using the enum's numeric
        /// values. StopBits.None maps to 0 and StopBits.OnePointFive to 3. A null array makes
        /// ToList throw.
        /// </summary>
        private object ConvertEnumToByte(StopBits[] stopBit)
        {
            List<byte> stopByte = new List<byte>();
            stopBit.ToList().ForEach(x => stopByte.Add((byte)x));
            return stopByte.ToArray();
        }

        /// <summary>
        /// Byte-array form of a Parity array, in the same order; Parity.Space maps to 4. A null
        /// array makes ToList throw to the caller.
        /// </summary>
        private byte[] ConvertEnumToByte(Parity[] parityBit)
        {
            List<byte> parityByte = new List<byte>();
            parityBit.ToList().ForEach(x => parityByte.Add((byte)x));
            return parityByte.ToArray();
        }

        /// <summary>
        /// Checks method input arguments and reports one status per argument in inputArgsResult:
        /// Good, or BadOutOfRange when the argument's value is null. It returns false if any value
        /// was null. For example, three arguments with the second null give [Good, BadOutOfRange,
        /// Good] and false.
        /// </summary>
        private bool ValidateInputArguments(VariantCollection inputArguments, out StatusCodeCollection inputArgsResult)
        {
            inputArgsResult = new StatusCodeCollection();
            bool response = true;
            try
            {
                // A null argument collection counts as valid: the method returns true with an
                // empty status collection.
                if (inputArguments == null)
                {
                    Logger.LogError("FdiDataAccessNodeManager::ValidateInputArguments:Unable to validate the inputArguments, inputArgument is null or empty");
                    return response;
                }
                for (int i = 0; i < inputArguments.Count; i++)
                {
                    StatusCode result = StatusCodes.Good;

                    // Only a null value is rejected; the value's type and range are not inspected.
                    if (inputArguments[i].Value == null)
                    {
                        result = StatusCodes.BadOutOfRange;
                        response = false;
                    }
                    inputArgsResult.Add(result);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::ValidateInputArguments:Error occured during ValidateInputArguments ", ex);
            }
            // After a caught exception, the method returns whatever verdict and partial status
            // list it had built so far.
            return response;
        }
    }
}

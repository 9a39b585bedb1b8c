/*
 * Applies an OPC UA write to one Modbus parameter-set node. The node id selects which TCP or RTU
 * setting is changing, and the written value is turned into a fixed-size per-channel array. Checks
 * on the shared _ServerConfigurations then decide whether that array is accepted. Most accepted
 * arrays are assigned to the TcpParameterSet or RtuParameterSet and copied into the node's
 * variable state, so the configuration and the address space show the same value; rejected input
 * and caught exceptions both yield a Bad status code. Whatever the outcome, the finally block
 * publishes the node's change, calls UpdateChannelConfiguration and, for the two activate-channel
 * nodes, then calls CreateorRemoveActiveChannelNodes.
 */
using System;
using System.Linq;
using Velledex.Modbus.CommManager;
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.Configuration;
using Opc.Ua;
using OPC.UA.UServer;

namespace MideTix
{
    public partial class FdiDataAccessNodeManager : DataAccessNodeManager
    {
        /// <summary>
        /// Writes the ParameterSet data.
        /// </summary>
        /// <param name="nodeId">The node identifier.</param>
        /// <param name="baseVariableState">state of the base variable.</param>
        /// <param name="value">The value.</param>
        private Opc.Ua.StatusCode WriteParameterSetData(string nodeId, BaseVariableState baseVariableState, DataValue value)
        {
            // Stays Good unless a branch overwrites it. Branches that fail validation set it and
            // fall through to the return at the end, while parse failures return early instead;
            // both routes still pass through the finally block.
            Opc.Ua.StatusCode statusCode = Opc.Ua.StatusCodes.Good;
            try
            {
                // Paired with the (-) entry logged in finally, so every exit path, early returns
                // included, logs both markers.
                Logger.LogInfo($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:(+)");
                // A missing DataValue or null payload is rejected before any branch runs; the
                // finally block still calls UpdateChannelConfiguration and, for activate-channel
                // ids, the channel node update.
                if (value == null || value.Value == null)
                {
                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Unable to write the parameterSet data, node value is null");
                    return StatusCodes.Bad;
                }
                // Each case handles one parameter id; ids not listed fall to default, which
                // answers BadNodeIdInvalid without touching the configuration.
                switch (nodeId)
                {
                    case NodeIds.TCP_ACTIVATE_CHANNEL_NODE_ID:
                        {
                            // Sized to the maximum channel count regardless of how many elements
                            // were written, so positions not supplied keep false. For example, a
                            // write of {true, false} gives {true, false, false, ...}.
                            bool[] isActive = new bool[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            // value.Value is enumerated through dynamic so that any array type the
                            // Variant carries can be read. A payload that is not enumerable throws
                            // at run time and ends in the catch block with Bad.
                            foreach (var item in (dynamic)value.Value)
                            {
                                // Each element is parsed from its string form, so Boolean values
                                // round-trip through "True" and "False". More elements than
                                // channels, or any element that does not parse, rejects the whole
                                // write before anything is stored, and the elements already parsed
                                // are discarded.
                                if (counter >= isActive.Length || !Boolean.TryParse(item.ToString(), out isActive[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP ActivateChannel parameter.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            // The new array replaces the whole TCP activation setting; booleans
                            // get no check beyond parsing.
                            _ServerConfigurations.TcpParameterSet.TcpActivateChannel = isActive;
                            // The node may be absent: the configuration is still updated, and only
                            // the node mirror is skipped.
                            if (baseVariableState != null)
                                baseVariableState.Value = new Variant(isActive);
                            break;
                        }
                    case NodeIds.RTU_ACTIVATE_CHANNEL_NODE_ID:
                        {
                            // Same parsing rules as the TCP activation branch, but the result goes
                            // to the RTU parameter set.
                            bool[] isActive = new bool[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= isActive.Length || !Boolean.TryParse(item.ToString(), out isActive[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU ActivateChannel parameter.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            _ServerConfigurations.RtuParameterSet.RtuActivateChannel = isActive;
                            if (baseVariableState != null)
                                baseVariableState.Value = new Variant(isActive);
                            break;
                        }
                    case NodeIds.TCP_TO_RTU_CONVERTER_NODE_ID:
                        {
                            // Parsed like the activation arrays: one boolean per channel, with
                            // missing positions left false.
                            bool[] isTCPToRTU = new bool[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= isTCPToRTU.Length || !Boolean.TryParse(item.ToString(), out isTCPToRTU[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP to RTU Converter parameter.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            // Stored without any further check, as for the activation arrays.
                            _ServerConfigurations.TcpParameterSet.TcpRtuConverter = isTCPToRTU;
                            if (baseVariableState != null)
                                baseVariableState.Value = new Variant(isTCPToRTU);
                            break;
                        }
                    case NodeIds.IP_ADDRESS_NODE_ID:
                        // The as-cast gives null when the payload is not a string array, and that
                        // null is passed on to SetIpAddress, whose result alone decides
                        // acceptance.
                        string[] ipAddress = value.Value as string[];
                        if (!_ServerConfigurations.SetIpAddress(ipAddress))
                        {
                            Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid ip address{value}");
                            statusCode = StatusCodes.Bad;
                        }
                        else
                        { 
                            // Stored only after SetIpAddress accepts the array, so a rejected
                            // address leaves the previous TCP addresses in place.
                            _ServerConfigurations.TcpParameterSet.TcpIPAddress = ipAddress;
                            if (baseVariableState != null)
                                baseVariableState.Value = new Variant(ipAddress);

                        }
                        break;
                    case NodeIds.SERVER_PORT_NODE_ID:
                        // The server port cannot be changed through this write. Only
                        // BadWriteNotSupported is reported, though the finally block still runs.
                        statusCode = Opc.Ua.StatusCodes.BadWriteNotSupported;
                        break;
                    case NodeIds.TCP_CONNECT_TIMEOUT_NODE_ID:
                        {
                            // Unsupplied channels stay 0 and take part in the CheckTimeout call
                            // below, so a two-element write such as {1000, 2000} is checked as
                            // {1000, 2000, 0, ...}.
                            int[] timeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                // Int32.TryParse rejects fractional text such as "1.5" and values
                                // outside the int range, which fails the write early.
                                if (counter >= timeout.Length || !Int32.TryParse(item.ToString(), out timeout[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP connect timeout.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            // Parsing only proves the entries are integers; CheckTimeout decides
                            // whether the values are acceptable. A rejected array sets Bad without
                            // returning, so the log line and the finally block still run.
                            if (!_ServerConfigurations.CheckTimeout(timeout))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP connect timeout{value}");
                            }
                            else
                            {
                                // Reached only after CheckTimeout accepts the array, so the
                                // previous setting survives a rejected write.
                                _ServerConfigurations.TcpParameterSet.TcpConnectTimeout = timeout;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(timeout);
                            }
                            break;
                        }
                    case NodeIds.TCP_REQUEST_TIMEOUT_NODE_ID:
                        {
                            // Same pattern as the connect timeout: parse per channel, check with
                            // CheckTimeout, then store.
                            int[] timeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= timeout.Length || !Int32.TryParse(item.ToString(), out timeout[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP request timeout.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!_ServerConfigurations.CheckTimeout(timeout))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP request timeout{value}");
                            }
                            else
                            {
                                _ServerConfigurations.TcpParameterSet.TcpRequestTimeout = timeout;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(timeout);
                            }
                            break;
                        }
                    case NodeIds.TCP_RETRY_NODE_ID:
                        {
                            // Retry counts use CheckRetry instead of CheckTimeout but are
                            // otherwise handled like the timeouts.
                            int[] retries = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= retries.Length || !Int32.TryParse(item.ToString(), out retries[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP retry count.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!_ServerConfigurations.CheckRetry(retries))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP retry count{value}");
                            }
                            else
                            {
                                _ServerConfigurations.TcpParameterSet.TcpRetry = retries;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(retries);
                            }
                            break;
                        }
                    case NodeIds.TCP_INTER_REQUEST_DELAY_NODE_ID:
                        {
                            // The inter-request delay is validated with the same CheckTimeout call
                            // as the timeout arrays.
                            int[] timeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= timeout.Length || !Int32.TryParse(item.ToString(), out timeout[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP Inter request delay.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!_ServerConfigurations.CheckTimeout(timeout))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP Inter Request timeout{value}");
                            }
                            else
                            {
                                _ServerConfigurations.TcpParameterSet.TcpInterRequestDelay = timeout;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(timeout);
                            }
                            break;
                        }
                    case NodeIds.TCP_SCAN_START_RANGE_NODE_ID:
                        {
                            // Scan range entries are bytes, so each written value must lie in 0 to
                            // 255.
                            byte[] ScanStart = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                // Byte.TryParse rejects text such as "300" or "-1", so such values
                                // fail early with Bad instead of reaching the range check.
                                if (counter >= ScanStart.Length || !Byte.TryParse(item.ToString(), out ScanStart[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid TCP scan start range.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            // This range check belongs to TcpParameterSet, not to
                            // _ServerConfigurations as the timeout checks do.
                            if (!_ServerConfigurations.TcpParameterSet.CheckTCPScanStartRange(ScanStart))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU scan start range{value}");
                            }
                            else
                            {
                                _ServerConfigurations.TcpParameterSet.TcpScanRangeStart = ScanStart;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(ScanStart);
                            }
                            break;
                        }
                    case NodeIds.TCP_SCAN_END_RANGE_NODE_ID:
                        {
                            // Handled like the scan start range, with its own end-range check on
                            // TcpParameterSet.
                            byte[] scanStop = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= scanStop.Length || !Byte.TryParse(item.ToString(), out scanStop[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU Scan end range.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!_ServerConfigurations.TcpParameterSet.CheckTCPScanEndRange(scanStop))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU Scan stop range{value}");
                            }
                            else
                            {
                                _ServerConfigurations.TcpParameterSet.TcpScanRangeEnd = scanStop;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(scanStop);
                            }
                            break;
                        }
                    case NodeIds.COM_PORT_NODE_ID:
                        {
                            // Unlike the other array branches, no dynamic parsing is done here:
                            // the payload must already be a byte array, or the write is rejected.
                            byte[] comPortArray = value.Value as byte[];
                            if (comPortArray == null)
                            {
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Unable to write the parameterSet data, COMPort is null");
                                return StatusCodes.Bad;
                            }
                            // counter advances only for ports that SetCOMPort accepts, so it
                            // counts accepted entries rather than array positions.
                            int counter = 0;
                            bool isValidCOMPort = true;
                            // Set only when at least one accepted port falls within the configured
                            // RTU channels. With no configured RTU channels it stays false,
                            // nothing is stored, and the status remains Good.
                            bool storeCOMPort = false;
                            // The lambda captures counter, both flags and statusCode, so a Bad set
                            // inside it is what the method returns. Iteration never stops early:
                            // every element still goes through SetCOMPort after one has failed.
                            // Example: with two configured RTU channels and {3, 4, 5}, all
                            // accepted and unused, 3 and 4 set storeCOMPort, 5 lies past the
                            // channel count and is not compared, and the whole array is stored.
                            comPortArray.ToList().ForEach(delegate (byte item)
                            {
                                // Once a configured channel's port fails SetCOMPort or is in
                                // use, isValidCOMPort stays false, and the array is not stored.
                                if (_ServerConfigurations.RtuParameterSet.SetCOMPort(item))
                                {
                                    // Only the first ModbusRTUChannel.Count accepted entries are
                                    // compared against existing channels.
                                    if (counter < _ChannelConfigurations.ModbusRTUChannel.Count)
                                    {
                                        // A port already used by an existing RTU channel marks the
                                        // write Bad.
                                        if (_ChannelConfigurations.ModbusRTUChannel.Any(rtu => rtu.RtuComPort == item))
                                        {
                                            isValidCOMPort = false;
                                            statusCode = StatusCodes.Bad;
                                            Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid COMPort{value}");
                                        }
                                        else if (isValidCOMPort)
                                        {
                                            // The whole array is stored once, after every item
                                            // has been checked. An empty array stores nothing and
                                            // returns Good.
                                            storeCOMPort = true;
                                        }
                                    }
                                    counter++;
                                    return;
                                }
                                // An invalid port beyond the configured RTU channels is ignored.
                                if (counter < _ChannelConfigurations.ModbusRTUChannel.Count)
                                {
                                    isValidCOMPort = false;
                                    statusCode = StatusCodes.Bad;
                                }
                            });
                            // Both flags are needed: storeCOMPort shows that at least one compared
                            // entry passed, and isValidCOMPort shows that no entry failed.
                            if (storeCOMPort && isValidCOMPort)
                            {
                                _ServerConfigurations.RtuParameterSet.RtuComPort = comPortArray;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(comPortArray);
                            }
                        }
                        break;
                    case NodeIds.BAUD_RATE_NODE_ID:
                        {
                            // Baud rates are parsed as integers per channel; SetBaudRate below is
                            // the only check on the values themselves.
                            int[] baudRate = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= baudRate.Length || !Int32.TryParse(item.ToString(), out baudRate[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid Baud Rate.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            // If SetBaudRate rejects the array, RtuBaudRate and the node keep
                            // their previous values.
                            if (!_ServerConfigurations.RtuParameterSet.SetBaudRate(baudRate))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid Baud Rate {value}");
                            }
                            else
                            {
                                _ServerConfigurations.RtuParameterSet.RtuBaudRate = baudRate;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(baudRate);
                            }
                            break;
                        }
                    case NodeIds.PARITY_NODE_ID:
                        {
                            // Parity codes are parsed as bytes, and what each code is allowed to
                            // be is left to SetParity.
                            byte[] parity = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= parity.Length || !Byte.TryParse(item.ToString(), out parity[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid Parity.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            // Unlike most branches, no parameter-set property is assigned here;
                            // the node value is updated only when SetParity returns true.
                            if (!_ServerConfigurations.RtuParameterSet.SetParity(parity))
                            {
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid Parity {value}");
                                statusCode = StatusCodes.Bad;
                            }
                            else if (baseVariableState != null)
                                baseVariableState.Value = new Variant(parity);
                        }
                        break;
                    case NodeIds.STOP_BITS_NODE_ID:
                        {
                            // Stop bits follow the parity pattern: one byte per channel, checked
                            // by SetStopBits.
                            byte[] stopBits = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= stopBits.Length || !Byte.TryParse(item.ToString(), out stopBits[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid Stopbits Range.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            // As with parity, acceptance only updates the node value; no
                            // RtuParameterSet property is assigned in this branch.
                            if (!_ServerConfigurations.RtuParameterSet.SetStopBits(stopBits))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogInfo($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid Stopbits Range.");
                            }
                            else if (baseVariableState != null)
                                baseVariableState.Value = new Variant(stopBits);
                            break;
                        }
                    case NodeIds.RTU_CONNECT_TIMEOUT_NODE_ID:
                        {
                            // RTU timeouts share CheckTimeout with the TCP ones, so both
                            // transports accept the same timeout values.
                            int[] timeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= timeout.Length || !Int32.TryParse(item.ToString(), out timeout[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU connect timeout.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!_ServerConfigurations.CheckTimeout(timeout))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU connect timeout{value}");
                            }
                            else
                            { 
                                _ServerConfigurations.RtuParameterSet.RtuConnectTimeout = timeout;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(timeout);
                            }
                            break;
                        }
                    case NodeIds.RTU_REQUEST_TIMEOUT_NODE_ID:
                        {
                            // Same validation as the RTU connect timeout, stored as
                            // RtuRequestTimeout.
                            int[] timeout = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= timeout.Length || !Int32.TryParse(item.ToString(), out timeout[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU request timeout.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!_ServerConfigurations.CheckTimeout(timeout))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU request timeout range {value}");
                            }
                            else
                            {
                                _ServerConfigurations.RtuParameterSet.RtuRequestTimeout = timeout;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(timeout);
                            }
                            break;
                        }
                    case NodeIds.RTU_RETRY_NODE_ID:
                        {
                            // Validated with the same CheckRetry as the TCP retry counts.
                            int[] retries = new int[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach(var item in (dynamic)value.Value)
                            {
                                if (counter >= retries.Length || !Int32.TryParse(item.ToString(), out retries[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU Retry count.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!_ServerConfigurations.CheckRetry(retries))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU Retry Range{value}");
                            }
                            else
                            {
                                _ServerConfigurations.RtuParameterSet.RtuRetry = retries;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(retries);
                            }
                            break;
                        }
                    case NodeIds.RTU_SCAN_START_RANGE_NODE_ID:
                        {
                            // The RTU scan ranges use the RtuParameterSet checks rather than the
                            // TCP ones.
                            byte[] ScanStart = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach (var item in (dynamic)value.Value)
                            {
                                if (counter >= ScanStart.Length || !Byte.TryParse(item.ToString(), out ScanStart[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU scan start range.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!(_ServerConfigurations.RtuParameterSet.CheckRTUScanStartRange(ScanStart)))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU scan start range{value}");
                            }
                            else
                            {
                                _ServerConfigurations.RtuParameterSet.RtuScanRangeStart = ScanStart;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(ScanStart);
                            }
                            break;
                        }
                    case NodeIds.RTU_SCAN_END_RANGE_NODE_ID:
                        {
                            byte[] scanStop = new byte[ModbusConstants.MAX_CHANNEL_COUNT_SUPPORTED];
                            int counter = 0;
                            foreach(var item in (dynamic)value.Value)
                            {
                                if (counter >= scanStop.Length || !Byte.TryParse(item.ToString(), out scanStop[counter]))
                                {
                                    Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU Scan end range.");
                                    return StatusCodes.Bad;
                                }
                                counter++;
                            }
                            if (!(_ServerConfigurations.RtuParameterSet.CheckRTUScanEndRange(scanStop)))
                            {
                                statusCode = StatusCodes.Bad;
                                Logger.LogError($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Invalid RTU Scan stop range{value}");
                                // Leaves the switch at once, so the configuration and the node
                                // keep their previous end range.
                                break;
                            }
                            else
                            {
                                _ServerConfigurations.RtuParameterSet.RtuScanRangeEnd = scanStop;
                                if (baseVariableState != null)
                                    baseVariableState.Value = new Variant(scanStop);
                            }
                            break;
                        }
                    default:
                        // An unknown id still passes through the finally block, so
                        // UpdateChannelConfiguration runs even for a write that changed nothing.
                        statusCode = Opc.Ua.StatusCodes.BadNodeIdInvalid;
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception, for example from enumerating a non-array payload through dynamic,
                // becomes a Bad result instead of propagating to the caller.
                statusCode = StatusCodes.Bad;
                Logger.Exception($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:Error occured during WriteParameterSetData ", ex);
            }
            finally
            {
                // Runs on every path, so a Value set above is reported to the node's monitored
                // items and its change masks are reset; false leaves child nodes untouched. With a
                // null state nothing is reported.
                baseVariableState?.ClearChangeMasks(base.Server.DefaultSystemContext, false);
                // Called after the switch even when the write failed or returned early, so
                // UpdateChannelConfiguration sees the parameter sets as they stand after this
                // write.
                UpdateChannelConfiguration();
                //Creating ActivateChanel nodes and removing ActivateChanel nodes. 
                if (nodeId == NodeIds.RTU_ACTIVATE_CHANNEL_NODE_ID || nodeId == NodeIds.TCP_ACTIVATE_CHANNEL_NODE_ID)
                {
                    // Called only for the two activation ids, and only after
                    // UpdateChannelConfiguration has run.
                    CreateorRemoveActiveChannelNodes();
                }
                Logger.LogInfo($"{nameof(FdiDataAccessNodeManager)}::{nameof(WriteParameterSetData)}:(-)");
            }
            // Reached only by paths that did not return early; by then statusCode is Good, Bad,
            // BadWriteNotSupported or BadNodeIdInvalid.
            return statusCode;
        }
    }
}

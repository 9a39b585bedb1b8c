/*
 * Runs Modbus TCP for one channel through a single socket to the configured server, which both the
 * background scan and the callers' Connect and Transfer requests use. Initialize creates the
 * master and the binding map when the state is UnInitialize, then starts the scan thread. Scan
 * only reads the state that thread leaves in _ScanStatus and _Network, and restarts a pass when
 * none is running. Connect maps a relation id to a unit id, and Transfer looks that id up, builds
 * the frame with the RTU handler's helpers and relays it. Reset and Dispose set UnInitialize,
 * which the scan loop checks before each address.
 */
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.Configuration;
using uModbus.TCPDriver;
using uModbus.TCPDriver.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Threading;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Modbus TCP/IP channel handler, the TCP counterpart of ModbusRTUCommunicationChannelHandler.
    /// It holds one socket to the configured server (ModbusTcpChannelMaster), scans the unit ids of
    /// the configured range on a background thread into _Network, binds communication relation ids
    /// to unit ids and relays framed requests. Header parsing, reply parsing and data checks are the
    /// RTU handler's; the request goes out without CRC, as the TCP master adds its own header.
    /// </summary>
    public class ModbusTCPIPCommunicationChannelHandler : ICommunicationChannelHandler, IDisposable
    {
        #region
        /// <summary>
        /// Owns the socket. It is created in Initialize only while the state is UnInitialize, and
        /// disposed by Reset and Dispose.
        /// </summary>
        private ModbusTcpChannelMaster _ModbusTCPChannelMaster;

        /// <summary>
        /// Runs ScanNetwork; Initialize joins it before a new pass, so at most one pass started by
        /// Initialize runs at a time.
        /// </summary>
        private Thread _PollDeviceThread;

        /// <summary>
        /// Gives the server address and port, the connect and request timeouts, retries,
        /// inter-request delay and the unit id range to scan.
        /// </summary>
        private ModbusTCPChannel _ServerConfiguration;

        /// <summary>
        /// Written by the caller's thread and the scan thread. It goes NotInitialized, then
        /// Initialized (InitializeScan), then InProgress (after the socket opens), then Completed
        /// or NetworkError; ResetScan may set Aborted, which the loop turns back into
        /// NotInitialized.
        /// </summary>
        private ScanStatus _ScanStatus;

        /// <summary>
        /// Starts at UnInitialize so that the first Initialize creates the master. It becomes
        /// Connect only after ConnectServer opens the socket.
        /// </summary>
        private CommunicationState _CommunicationState = CommunicationState.UnInitialize;

        /// <summary>
        /// Grows while a pass runs; Scan serializes it as it stands at the moment of the call.
        /// </summary>
        private GenericScanResult.GenericNetwork _Network;

        private Guid _ChannelId;

        /// <summary>
        /// Maps each relation id, written as BitConverter text (bytes 0x01, 0xAB give "01-AB"), to
        /// a unit id. It is null until Initialize and again after Reset or Dispose.
        /// </summary>
        private Dictionary<string, byte> _CommunicationRelationIdMap;

        /// <summary>
        /// Socket id handed out by ModbusTcpChannelMaster.Connect.
        /// </summary>
        private Guid _CommId;
        #endregion

        /// <summary>
        /// No socket is opened and no scan is started here; both wait for Initialize.
        /// </summary>
        public ModbusTCPIPCommunicationChannelHandler(ModbusTCPChannel configuration, Guid channelId)
        {
            _ChannelId = channelId;
            _ServerConfiguration = configuration;
            _Network = new GenericScanResult.GenericNetwork();
            _Network.ConnectionPoint = new List<GenericScanResult.GenericConnectionPoint>();
        }

        /// <summary>
        /// Inititalize the Modbus TCP master and start a background scan.
        /// </summary>
        public FdiStatusCode Initialize()
        {
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Initialize(+)");
            // A pass still running is stopped and waited for, and the devices of the last pass are
            // dropped, so the new pass neither runs beside it nor lists a device twice.
            ResetScan();
            _PollDeviceThread?.Join();
            _Network.ConnectionPoint.Clear();
            // Only from UnInitialize (the first call, or after Reset or Dispose) are a new master
            // and an empty map made. A repeated Initialize keeps the master and the existing
            // bindings.
            if (_CommunicationState == CommunicationState.UnInitialize)
            {
                _ModbusTCPChannelMaster = new ModbusTcpChannelMaster();
                _CommunicationRelationIdMap = new Dictionary<string, byte>();
            }
            // If the state was Connect it drops to Initialize, so the next ConnectServer call asks
            // the master to connect again.
            _CommunicationState = CommunicationState.Initialize;
            // Initialize reports Success whatever this returns. If the range check fails, the
            // status stays NotInitialized, and the next Scan call tries again and returns
            // NotConnectedToNetwork.
            InitializeScan();
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Initialize(-)");
            return new FdiStatusCode(InitializeServiceErrorCode.Success);
        }

        public FdiStatusCode Reset()
        {
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Reset(+)");
            // Reset needs a master, so it can only follow Initialize.
            if (_ModbusTCPChannelMaster == null)
                throw new ArgumentNullException("Channel Master is null, can't able to Reset");
            // The field keeps the disposed master; the UnInitialize state set next makes
            // Initialize replace it.
            _ModbusTCPChannelMaster.Dispose();
            _ScanStatus = ScanStatus.NotInitialized;
            // The scan loop sees this before its next address and stops. Scan then returns
            // NotConnectedToNetwork until Initialize runs.
            _CommunicationState = CommunicationState.UnInitialize;
            if (_CommunicationRelationIdMap != null)
            {
                _CommunicationRelationIdMap.Clear();
                // With the map gone, Transfer returns InvalidCommRelId and Disconnect throws until
                // Initialize makes a new one.
                _CommunicationRelationIdMap = null;
            }
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Reset(-)");
            return new FdiStatusCode(ResetServiceErrorCode.Success);
        }

        /// <summary>
        /// Returns the devices found so far as a Network element; ScanAgain while the scan runs.
        /// </summary>
        public FdiStatusCode Scan(out XmlElement scanResult)
        {
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Scan(+)");
            scanResult = null;
            try
            {
                if (_ModbusTCPChannelMaster == null)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Scan:Failed to scan the network, Modbus TCP Driver is not initialized");
                    _Network?.ConnectionPoint?.Clear();
                    _ScanStatus = ScanStatus.NetworkError;
                    return new FdiStatusCode(ScanServiceErrorCode.NotInitialized);
                }
                if (_CommunicationState == CommunicationState.UnInitialize)
                {
                    _Network?.ConnectionPoint?.Clear();
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Scan:Failed to Scan the device, CommunicationState is not initialized");
                    return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
                }
                // A pass left NotInitialized, by an abort, a network error or a failed range
                // check, is started again here. That call then usually returns ScanAgain, because
                // InitializeScan has just set Initialized.
                if (_ScanStatus == ScanStatus.NotInitialized)
                {
                    var initializeScanStatusCode = InitializeScan();
                    if (initializeScanStatusCode.ServiceErrorCode != (int)ScanServiceErrorCode.Success)
                    {
                        return initializeScanStatusCode;
                    }
                }

                // The list is reported on every call, ScanAgain included, so a caller that polls
                // sees the devices appear one by one.
                var strScanResult = Velledex.Modbus.Common.Utils.Serializer<GenericScanResult.GenericNetwork>.Serialize(_Network);
                if (!string.IsNullOrEmpty(strScanResult))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(strScanResult);
                    scanResult = doc.DocumentElement;
                    Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Scan: ScanResult => {strScanResult}");
                }

                if (_ScanStatus == ScanStatus.InProgress || _ScanStatus == ScanStatus.Initialized)
                {
                    return new FdiStatusCode(ScanServiceErrorCode.ScanAgain);
                }
                // A finished pass with at least one device goes past these checks and returns
                // Success.
                if (_ScanStatus == ScanStatus.Completed && _Network?.ConnectionPoint?.Count == 0)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Scan:No device is found at the network");
                    return new FdiStatusCode(ScanServiceErrorCode.NoDeviceFound);
                }
                if (_ScanStatus == ScanStatus.NetworkError)
                {
                    // The server could not be reached; the next Scan call starts a new pass.
                    _Network?.ConnectionPoint?.Clear();
                    _ScanStatus = ScanStatus.NotInitialized;
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Scan:Failed to perform scan operation, network error");
                    return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
                }
                Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Scan(-)");
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusTCPIPCommunicationChannelHandler::Scan:Failed to perform Scan Operation", ex);
                return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
            }
            return new FdiStatusCode(ScanServiceErrorCode.Success);
        }

        internal FdiStatusCode InitializeScan()
        {
            try
            {
                Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::InitializeScan:(+)");
                // Unit ids run 0..254 on Modbus TCP, with start <= end.
                if (_ServerConfiguration.TcpScanRangeEnd > ModbusConstants.MODBUSTCP_MAX_ADDRESS || _ServerConfiguration.TcpScanRangeStart > _ServerConfiguration.TcpScanRangeEnd)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::InitializeScan:Failed to initialize scan, Invalid Scan range");
                    // This is caught below: the caller gets NotConnectedToNetwork and the status
                    // becomes NotInitialized. For example, a start of 10 and an end of 5 end here.
                    throw new InvalidDataException("Invalid Scan Range");
                }
                // Set before the thread starts, so a Scan call made at once gets ScanAgain instead
                // of starting a second pass.
                _ScanStatus = ScanStatus.Initialized;

                _PollDeviceThread = new Thread(ScanNetwork);
                // A background thread does not keep the process alive when the host exits.
                _PollDeviceThread.IsBackground = true;
                _PollDeviceThread.Start();
            }
            catch (Exception ex)
            {
                _Network?.ConnectionPoint?.Clear();
                _ScanStatus = ScanStatus.NotInitialized;
                Logger.Exception("ModbusTCPIPCommunicationChannelHandler::InitializeScan:Failed to activate Scan Operation", ex);
                return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
            }
            finally
            {
                Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::InitializeScan:(-)");
            }
            return new FdiStatusCode(ScanServiceErrorCode.Success);
        }

        /// <summary>
        /// Opens the socket to the configured server unless it is open already.
        /// </summary>
        private bool ConnectServer()
        {
            // The socket is reused by later passes and by Connect; only the Connect state skips a
            // new connect.
            if (_CommunicationState == CommunicationState.Connect)
            {
                return true;
            }
            try
            {
                // The socket id handed back is what SendRequest uses for every later request, both
                // scan reads and transfers.
                if (_ModbusTCPChannelMaster.Connect(
                    _ServerConfiguration.TcpIPAddress,
                    _ServerConfiguration.TcpServerPort,
                    true,
                    _ServerConfiguration.TcpConnectTimeout,
                    _ServerConfiguration.TcpRequestTimeout,
                    _ServerConfiguration.TcpRetry,
                    _ServerConfiguration.TcpInterRequestDelay,
                    out _CommId))
                {
                    _CommunicationState = CommunicationState.Connect;
                    return true;
                }
                // On a false return ScanNetwork sets NetworkError and Connect returns
                // FailedCancelled.
                Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::ConnectServer:Unable to connect to {_ServerConfiguration.TcpIPAddress}:{_ServerConfiguration.TcpServerPort}");
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusTCPIPCommunicationChannelHandler::ConnectServer:Exception occurred while connecting to the server", ex);
            }
            return false;
        }

        private void ScanNetwork()
        {
            try
            {
                Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::ScanNetwork:(+)");
                if (!ConnectServer())
                {
                    // Scan then reports NotConnectedToNetwork and sets NotInitialized, so the call
                    // after it starts a new pass.
                    _ScanStatus = ScanStatus.NetworkError;
                    return;
                }
                // InProgress is set only once the socket is open; before that, Scan sees
                // Initialized and also returns ScanAgain.
                _ScanStatus = ScanStatus.InProgress;

                // InitializeScan caps the end at 254, so the byte counter cannot wrap.
                for (byte address = _ServerConfiguration.TcpScanRangeStart; address <= _ServerConfiguration.TcpScanRangeEnd; address++)
                {
                    // Checked before each unit id. ResetScan sets Aborted, and Reset and Dispose
                    // set UnInitialize. Leaving NotInitialized lets the next Scan call start a
                    // fresh pass.
                    if (_ScanStatus == ScanStatus.Aborted || _CommunicationState == CommunicationState.UnInitialize)
                    {
                        _ScanStatus = ScanStatus.NotInitialized;
                        return;
                    }
                    try
                    {
                        // Sends up to three identification requests to the unit, each waiting for
                        // the master's answer before the next.
                        var identification = GetDeviceIdentificationData(address);
                        if (identification == null)
                        {
                            Logger.LogInfo($"device is not live at address ={address}");
                            continue;
                        }
                        Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::ScanNetwork:Device found at address {address}");
                        GenericScanResult.GenericConnectionPoint connectionPoint = new GenericScanResult.GenericConnectionPoint();
                        // Written as decimal text, the same form that Connect turns back into a
                        // unit id.
                        connectionPoint.Address = address.ToString();
                        connectionPoint.Identification = identification;
                        _Network.ConnectionPoint.Add(connectionPoint);
                    }
                    catch (Exception ex)
                    {
                        // A failure at one unit id, such as revision text that cannot be parsed,
                        // skips that unit and the pass goes on.
                        Logger.Exception("ModbusTCPIPCommunicationChannelHandler::ScanNetwork:Failed to poll the device", ex);
                    }
                }
                // Completed is set even when no unit answered; Scan then returns NoDeviceFound.
                _ScanStatus = ScanStatus.Completed;
                Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::ScanNetwork:(-)");
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusTCPIPCommunicationChannelHandler::ScanNetwork:Failed to perform Scan Operation", ex);
            }
        }

        public FdiStatusCode ResetScan()
        {
            try
            {
                Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::ResetScan(+)");
                // A running pass is only marked here; the scan thread sees Aborted at its next
                // address and sets NotInitialized itself.
                if (_ScanStatus == ScanStatus.InProgress || _ScanStatus == ScanStatus.Initialized)
                {
                    _ScanStatus = ScanStatus.Aborted;
                    _Network?.ConnectionPoint.Clear();
                }
                else if (_ScanStatus == ScanStatus.Completed || _ScanStatus == ScanStatus.Aborted)
                {
                    // After a finished pass, NotInitialized makes the next Scan call start a new
                    // one. NetworkError and NotInitialized are left as they are.
                    _ScanStatus = ScanStatus.NotInitialized;
                    _Network?.ConnectionPoint.Clear();
                }
                Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::ResetScan(-)");
                return new FdiStatusCode(ResetScanServiceErrorCode.Success);
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusTCPIPCommunicationChannelHandler::ResetScan", ex);
            }
            // Reached only when the reset throws.
            return new FdiStatusCode(ResetScanServiceErrorCode.NotInitialized);
        }

        /// <summary>
        /// Binds the communication relation id to the unit id given as ASCII decimal text, once the
        /// device there answers an identification read.
        /// </summary>
        public FdiStatusCode Connect(byte[] communicationRelId, byte[] address)
        {
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Connect(+)");
            try
            {
                if (_ModbusTCPChannelMaster == null)
                {
                    // Thrown inside the try, so the caller gets FailedCancelled rather than an
                    // exception.
                    throw new ArgumentNullException("Channel Master is null");
                }
                if (communicationRelId == null || communicationRelId.Length == 0)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Connect:Failed to connect the device since communicationRelationId");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
                }
                if (address == null)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Connect:Failed to connect the device, address is null or empty");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidAddress);
                }

                byte deviceAddress = 0;
                try
                {
                    // The bytes 0x31 0x37 give "17", which is unit 17. Text such as "300" or "abc"
                    // cannot become a byte and gives FailedInvalidAddress.
                    deviceAddress = Convert.ToByte(Encoding.ASCII.GetString(address));
                }
                catch (Exception ex)
                {
                    Logger.Exception($"ModbusTCPIPCommunicationChannelHandler::Connect():Failed to connect the device, device address is invalid ", ex);
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidAddress);
                }
                // Unit 0 is refused here, though a scan range may start at 0.
                if (deviceAddress > ModbusConstants.MODBUSTCP_MAX_ADDRESS || deviceAddress <= 0)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Connect:Failed to connect the device, address is invalid, address range should be 1 to 254");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidAddress);
                }
                // Opens the socket if no scan has done it yet.
                if (!ConnectServer())
                {
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
                }
                // A non-null result proves some unit answers. A unit that answers
                // BadUnknownResponse to all three reads still passes, with every field Unknown.
                if (GetDeviceIdentificationData(deviceAddress) == null)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Connect:Failed to connect the device for address {deviceAddress}, no device answers");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedDeviceNotFound);
                }

                string key = BitConverter.ToString(communicationRelId);
                // Binding the same relation id to the same unit again succeeds without change.
                // Binding it to another unit is refused; one unit may be bound under several ids.
                if (!_CommunicationRelationIdMap.ContainsKey(key))
                {
                    _CommunicationRelationIdMap.Add(key, deviceAddress);
                }
                else if (_CommunicationRelationIdMap[key] != deviceAddress)
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Connect:communication relation Id already exist");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidDeviceIdentification);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception($"ModbusTCPIPCommunicationChannelHandler::Connect():Exception occurred while performing the Connect", ex);
                return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
            }
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Connect(-)");
            return new FdiStatusCode(ConnectServiceErrorCode.Success);
        }

        public FdiStatusCode Disconnect(byte[] communicationRelId)
        {
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Disconnect(+)");
            // This also throws when the map is null, that is, before Initialize or after Reset.
            if (_CommunicationRelationIdMap == null || communicationRelId == null || communicationRelId.Length == 0)
                throw new ArgumentNullException("communicationRelId");
            string key = BitConverter.ToString(communicationRelId);
            // The socket state is checked before the binding, so an id is not removed while the
            // state is not Connect.
            if (_CommunicationState != CommunicationState.Connect)
            {
                Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Disonnect:Unable to disconnect the device, there is no connected device.");
                return new FdiStatusCode(DisconnectServiceErrorCode.NoExistingComm);
            }
            if (!_CommunicationRelationIdMap.ContainsKey(key))
            {
                Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Disonnect:Unable to disconnect the device, there is no connected device of communication relation Id {key}");
                return new FdiStatusCode(DisconnectServiceErrorCode.InvalidCommRelId);
            }
            // Only the binding goes; the socket stays open for other ids and for scans.
            _CommunicationRelationIdMap.Remove(key);
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Disconnect(-)");
            return new FdiStatusCode(DisconnectServiceErrorCode.Success);
        }

        /// <summary>
        /// Sends the request the header describes to the unit bound to the relation id. A device
        /// exception or a driver error is returned in responseCodes[0] with Success.
        /// </summary>
        public FdiStatusCode Transfer(byte[] communicationRelId, string header, byte[] requestData, EddDataTypeInfo[] requestDataTypes,
            EddDataTypeInfo[] responseDataTypes, out byte[] responseData, out byte[] responseCodes)
        {
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Transfer(+)");
            responseData = null;
            // Always holds one byte, so the caller can read responseCodes[0] on every return.
            responseCodes = new byte[1];
            string key = communicationRelId == null ? null : BitConverter.ToString(communicationRelId);
            // The null and empty checks come first, so ContainsKey is never called with a null
            // key, which would throw.
            if ((communicationRelId == null || communicationRelId.Length == 0) || _CommunicationRelationIdMap == null || !_CommunicationRelationIdMap.ContainsKey(key))
            {
                return new FdiStatusCode(TransferServiceErrorCode.InvalidCommRelId);
            }
            if (_ModbusTCPChannelMaster == null)
            {
                Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Transfer:Failed to process the request, channel is not initialized");
                return new FdiStatusCode(TransferServiceErrorCode.NoExistingComRelation);
            }

            try
            {
                var requestMessage = ModbusRTUCommunicationChannelHandler.ToModbusFrame(header);
                // The unit comes from the binding, not from the header.
                requestMessage.SlaveAddress = _CommunicationRelationIdMap[key];
                requestMessage.RequestData = requestData;
                // The request is checked against its EDD types before anything is sent.
                if (!ModbusRTUCommunicationChannelHandler.ValidateData(requestMessage, requestData, requestDataTypes))
                {
                    Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Transfer:Request data {BitConverter.ToString(requestData)} doesn't match with EDDDataTypes, return error");
                    return new FdiStatusCode(TransferServiceErrorCode.InvalidSendDataContent);
                }

                var response = SendRequest(ToTcpFrame(requestMessage));
                if (FdiStatusCode.IsError(response.StatusCode))
                {
                    // Only the low eight bits of the status code fit. responseData stays null
                    // here, and Transfer still returns Success.
                    responseCodes[0] = (byte)response.StatusCode;
                }
                else
                {
                    var responseMessage = ModbusRTUCommunicationChannelHandler.Parse(response.Data);
                    responseData = responseMessage.ResponseData;
                    if (!ModbusRTUCommunicationChannelHandler.ValidateData(responseMessage, responseData, responseDataTypes))
                    {
                        Logger.LogError($"ModbusTCPIPCommunicationChannelHandler::Transfer:Response data {BitConverter.ToString(responseData)} doesn't match with EDDDataTypes, return error");
                        return new FdiStatusCode(TransferServiceErrorCode.InvalidReceiveDataContent);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusTCPIPCommunicationChannelHandler::Transfer:Exception occured while processing transfer request", ex);
                // Parse or validation exceptions, or a failure while waiting for the master, end
                // here.
                return new FdiStatusCode(TransferServiceErrorCode.CancelledbyCaller);
            }
            Logger.LogInfo($"ModbusTCPIPCommunicationChannelHandler::Transfer(-)");
            return new FdiStatusCode(TransferServiceErrorCode.Success);
        }

        /// <summary>
        /// The request of a parsed header without the RTU check bytes: the TCP master puts its own
        /// transport header in front.
        /// </summary>
        private static ModbusFrame ToTcpFrame(ModbusFrame frame)
        {
            // Builds a new frame and leaves the parsed one unchanged.
            return new ModbusFrame
            {
                SlaveAddress = frame.SlaveAddress,
                FunctionCode = frame.FunctionCode,
                SubFunction = frame.SubFunction,
                ReadAddress = frame.ReadAddress,
                ReadCount = frame.ReadCount,
                WriteAddress = frame.WriteAddress,
                WriteCount = frame.WriteCount,
                RequestData = frame.RequestData
            };
        }

        /// <summary>
        /// Queues the request on the server's socket and waits for the master to answer it, which
        /// it always does (reply, exception, timeout or communication error).
        /// </summary>
        private ModbusResponse SendRequest(ModbusFrame frame)
        {
            // Each request gets a new Guid, and _CommId picks the socket that ConnectServer
            // opened.
            var operation = _ModbusTCPChannelMaster.Transfer(Guid.NewGuid(), _CommId, frame.GetRequest()) as AsyncOperation<ModbusResponse>;
            // Blocks the calling thread (the scan thread or the Transfer caller) until the master
            // finishes the request.
            operation.AsyncWaitHandle.WaitOne();
            return operation.Result;
        }

        /// <summary>
        /// Reads the basic identification objects 0 (vendor), 1 (product code) and 2 (revision) with
        /// function 0x2B / MEI 0x0E. Null when the unit does not answer; a unit that answers with
        /// BadUnknownResponse keeps "Unknown" in that field.
        /// </summary>
        private GenericScanResult.GenericIdentification GetDeviceIdentificationData(byte address)
        {
            // Tag and SerialNumber are never filled here, so they stay Unknown.
            var identification = new GenericScanResult.GenericIdentification
            {
                Manufacturer = Constants.UNKNOWN,
                Tag = Constants.UNKNOWN,
                SerialNumber = Constants.UNKNOWN,
                DeviceModel = Constants.UNKNOWN
            };
            foreach (ModbusObjectId objectId in new[] { ModbusObjectId.VendorName, ModbusObjectId.ProductCode, ModbusObjectId.MajorMinorRevision })
            {
                var modbusFrame = new ModbusFrame()
                {
                    SlaveAddress = address,
                    FunctionCode = (byte)ModbusFunctionCodes.GenericEncapsulationInterfaceTransport,
                    SubFunction = (byte)ModbusMeiType.ReadIdentification,
                    ReadAddress = (ushort)(((byte)ModbusDevIdCode.BasicIdentification << 8) | (byte)objectId)
                };
                var response = SendRequest(modbusFrame);
                if (response == null)
                {
                    // No response at all is taken to mean that no unit lives at this id.
                    return null;
                }
                if (FdiStatusCode.IsError(response.StatusCode))
                {
                    // Any error other than BadUnknownResponse makes the whole unit count as
                    // absent, even if earlier objects were read.
                    if (response.StatusCode != (uint)ModbusStatusCodes.BadUnknownResponse)
                    {
                        return null;
                    }
                    // The unit is live but does not know this request, so the field keeps Unknown
                    // and the next object is still asked for.
                    continue;
                }
                var responseMessage = ModbusRTUCommunicationChannelHandler.Parse(response.Data);
                if (responseMessage == null || !responseMessage.DeviceIdentificatinData.TryGetValue((byte)objectId, out string value))
                {
                    // A reply that lacks the requested object leaves that field as it was.
                    continue;
                }
                switch (objectId)
                {
                    case ModbusObjectId.VendorName:
                        identification.Manufacturer = value;
                        break;
                    case ModbusObjectId.ProductCode:
                        identification.DeviceModel = value;
                        break;
                    default:
                        // "2" or "2.1": only the major number is kept.
                        if (!ushort.TryParse(value, out ushort revision))
                        {
                            // "2.1" gives Version major 2. Text that is neither a whole number nor
                            // a version throws; ScanNetwork catches that for the unit and Connect
                            // returns FailedCancelled.
                            revision = (ushort)new Version(value).Major;
                        }
                        identification.DeviceRevision = revision;
                        break;
                }
            }
            return identification;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Setting UnInitialize stops a running scan at its next address.
        /// </summary>
        private void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // NotInitialized means a later Scan call would start a new pass, after it first
                // passes the master null check.
                _ScanStatus = ScanStatus.NotInitialized;
                // A pass still running stops when its loop next checks the state.
                _CommunicationState = CommunicationState.UnInitialize;
                _CommunicationRelationIdMap?.Clear();
                _CommunicationRelationIdMap = null;
                if (_ModbusTCPChannelMaster != null)
                {
                    _ModbusTCPChannelMaster.Dispose();
                    _ModbusTCPChannelMaster = null;
                }
                // The thread is not joined; only the reference is dropped.
                _PollDeviceThread = null;
            }
        }
    }
}

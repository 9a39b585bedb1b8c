/*
 * Drives one serial Modbus RTU channel: a background thread polls every address in the configured
 * scan range for device identification and collects the devices that answer into a network object,
 * which Scan serializes to XML for a caller that keeps calling it. Connect binds a communication
 * relation id to a slave address that answered identification, Disconnect removes that binding,
 * and Transfer builds a request frame from a text header, sends it to the bound address and parses
 * and checks the reply. The caller and the scan thread share _ScanStatus, _CommunicationState and
 * the network list. The relation map and the serial master come into being in Initialize and are
 * torn down in Reset and Dispose, so Initialize must run before Scan, Connect or Transfer.
 */
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.Configuration;
using Velledex.Modbus.Common.Utils;
using Velledex.ModbusRTU.Driver;
using Velledex.ModbusRTU.Driver.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Xml;
using System.Linq;
using System.Threading;

namespace Velledex.Modbus.CommManager
{
    public class ModbusRTUCommunicationChannelHandler : ICommunicationChannelHandler, IDisposable
    {
        #region
        /// <summary>
        /// Serial master that carries every request. It is created only when Initialize runs from
        /// the UnInitialize state, and Dispose sets it to null.
        /// </summary>
        private ModbusSerialChannelMaster _ModbusRTUChannelMaster;

        /// <summary>
        /// Thread running ScanNetwork. Initialize joins the previous one before starting another,
        /// so two passes never poll the bus at once.
        /// </summary>
        private Thread _PollDeviceThread;

        /// <summary>
        /// Channel settings: the port parameters used by Open, and the start and end of the address
        /// range that is scanned.
        /// </summary>
        private ModbusRTUChannel _ServerConfiguration;

        /// <summary>
        /// Scan progress, written by both the caller's thread and the scan thread. It normally
        /// moves Initialized, InProgress, Completed. ResetScan and the IoException handler turn a
        /// running pass into Aborted, and the scan loop then turns Aborted into NotInitialized.
        /// </summary>
        private ScanStatus _ScanStatus;

        /// <summary>
        /// Becomes Initialize in Initialize and Connect once Open succeeds. Reset and Dispose
        /// return it to UnInitialize, which also stops a running scan loop.
        /// </summary>
        private CommunicationState _CommunicationState = CommunicationState.UnInitialize;

        /// <summary>
        /// Scan result. The scan thread appends one connection point per device that answers, Scan
        /// serializes the list as it stands, and resets and errors clear it.
        /// </summary>
        private GenericScanResult.GenericNetwork _Network;

        private Guid _ChannelId;

        /// <summary>
        /// Maps the hex text of a relation id to the slave address it is bound to. For example, id
        /// bytes {0x01, 0xA2} become the key "01-A2". The map is null before Initialize and after
        /// Reset or Dispose.
        /// </summary>
        private Dictionary<string, byte> _CommunicationRelationIdMap;

        private Guid _CommId;
        #endregion

        public ModbusRTUCommunicationChannelHandler(ModbusRTUChannel configuration, Guid channelId)
        {
            _ChannelId = channelId;
            _ServerConfiguration = configuration;
            _CommId = Guid.NewGuid();
            // The list is created here so that the Clear calls in Initialize, ResetScan and Scan
            // have something to work on before the first pass.
            _Network = new GenericScanResult.GenericNetwork();
            _Network.ConnectionPoint = new List<GenericScanResult.GenericConnectionPoint>();
        }

        /// <summary>
        /// Inititalize the ModbusRTU master
        /// </summary>
        public FdiStatusCode Initialize()
        {
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Initialize(+)");
            // A pass still running is stopped and waited for, and the devices of the last pass are
            // dropped, so the new pass neither runs beside it nor lists a device twice.
            ResetScan();
            _PollDeviceThread?.Join();
            _Network.ConnectionPoint.Clear();
            // The master and map are built only from the UnInitialize state. A repeated Initialize
            // therefore keeps the open port and the existing relations and only restarts the scan.
            if(_CommunicationState == CommunicationState.UnInitialize)
            {
                _ModbusRTUChannelMaster = new ModbusSerialChannelMaster();
                // A port error during a pass marks the scan Aborted through OnChannelIoException,
                // which ends the loop at its next address check.
                _ModbusRTUChannelMaster.IoException += OnChannelIoException;
                _CommunicationRelationIdMap = new Dictionary<string, byte>();
            }
            _CommunicationState = CommunicationState.Initialize;
            // Starts a fresh background pass, so the first Scan call normally gets ScanAgain with
            // a partial or empty list.
            InitializeScan();
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Initialize(-)");
            return new FdiStatusCode(InitializeServiceErrorCode.Success);
        }
 
        public FdiStatusCode Reset()
        {
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Reset(+)");
            // Reset before any Initialize throws straight to the caller, because this check sits
            // outside any try block.
            if(_ModbusRTUChannelMaster == null)
                throw new ArgumentNullException("Channel Master is null, can't able to Reset");
            // The disposed master stays in the field. The next Initialize sees UnInitialize and
            // replaces it with a new one.
            _ModbusRTUChannelMaster.Dispose();
            _ScanStatus = ScanStatus.NotInitialized;
            // A scan loop that is still running sees UnInitialize at its next address and exits.
            _CommunicationState = CommunicationState.UnInitialize;
            if (_CommunicationRelationIdMap != null)
            {
                _CommunicationRelationIdMap.Clear();
                _CommunicationRelationIdMap = null;
            }
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Reset(-)");
            return new FdiStatusCode(ResetServiceErrorCode.Success);
        }

        /// <summary>
        /// This method is used to start the network scan
        /// </summary>
        public FdiStatusCode Scan(out XmlElement scanResult)
        {
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Scan(+)");
            scanResult = null;
            try
            {
                // The checks run in order: no master, then not initialized, then a pass that must
                // be restarted. Only after that is the current list serialized and the result code
                // chosen.
                if (_ModbusRTUChannelMaster == null)
                {
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Scan:Failed to scan the network, ModbusRTU Driver is not initialized");
                    _Network?.ConnectionPoint?.Clear();
                    _ScanStatus = ScanStatus.NetworkError;
                    return new FdiStatusCode(ScanServiceErrorCode.NotInitialized);
                }
                if (_CommunicationState == CommunicationState.UnInitialize)
                {
                    _Network?.ConnectionPoint?.Clear();
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Scan:Failed to Scan the device, CommunicationState is not initialized");
                    return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
                }
                // NotInitialized here means a previous pass was stopped or finished with an error,
                // so this call starts a new pass. A failure to start it is passed back as the
                // result.
                if (_ScanStatus == ScanStatus.NotInitialized)
                {
                    var initializeScanStatusCode = InitializeScan();
                    if (initializeScanStatusCode.ServiceErrorCode != (int)ScanServiceErrorCode.Success)
                    {
                        return initializeScanStatusCode;
                    }
                }

                // The list may still be growing on the scan thread. The XML is a snapshot of the
                // devices found so far and is returned together with a ScanAgain result.
                var strScanResult = Velledex.Modbus.Common.Utils.Serializer<GenericScanResult.GenericNetwork>.Serialize(_Network);
                if (!string.IsNullOrEmpty(strScanResult))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(strScanResult);
                    scanResult = doc.DocumentElement;
                    doc = null;
                    Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Scan: ScanResult => {strScanResult}");
                }

                // ScanAgain tells the caller to call Scan again until the pass is finished.
                if (_ScanStatus == ScanStatus.InProgress || _ScanStatus == ScanStatus.Initialized)
                {
                    return new FdiStatusCode(ScanServiceErrorCode.ScanAgain);
                }
                // A finished pass with no devices gives NoDeviceFound. A finished pass with
                // devices falls through to Success.
                if (_ScanStatus == ScanStatus.Completed && _Network?.ConnectionPoint?.Count == 0)
                {
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Scan:No device is found at the network");
                    return new FdiStatusCode(ScanServiceErrorCode.NoDeviceFound);
                }
                // After the error is reported, the status is set back to NotInitialized so that
                // the following Scan call starts a new pass through the branch above.
                if (_ScanStatus == ScanStatus.NetworkError)
                {
                    _Network?.ConnectionPoint?.Clear();
                    _ScanStatus = ScanStatus.NotInitialized;
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Scan:Failed to perform scan operation, network error");
                    return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
                }
                Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Scan(-)");
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusRTUCommunicationChannelHandler::InitializeScan:Failed to activate Scan Operation, Error occured during InitializeScan", ex);
                return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
            }
            return new FdiStatusCode(ScanServiceErrorCode.Success);
        }


        internal FdiStatusCode InitializeScan()
        {
            try
            {
                Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::InitializeScan:(+)");
                // The range must lie between 0 and the Modbus maximum, and start must not exceed
                // end. For example, start 10 with end 5 is rejected. Start equal to end polls one
                // address.
                if (_ServerConfiguration.RtuScanRangeEnd > ModbusConstants.MODBUS_MAX_ADDRESS || _ServerConfiguration.RtuScanRangeEnd < 0 || _ServerConfiguration.RtuScanRangeStart > ModbusConstants.MODBUS_MAX_ADDRESS || _ServerConfiguration.RtuScanRangeStart < 0 || _ServerConfiguration.RtuScanRangeStart > _ServerConfiguration.RtuScanRangeEnd)
                {
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::InitializeScan:Failed to initialize scan, Invalid Scan range");
                    // The exception is caught below, which clears the list and reports
                    // NotConnectedToNetwork instead of starting a thread.
                    throw new InvalidDataException("Invalid Scan Range");
                }
                // The status is set before the thread starts. A Scan or ResetScan that arrives
                // before the thread runs then already sees a pass in flight.
                _ScanStatus = ScanStatus.Initialized;

                _PollDeviceThread = new Thread(ScanNetwork);
                // As a background thread it does not keep the process alive while polling.
                _PollDeviceThread.IsBackground = true;
                _PollDeviceThread.Start();
            }
            catch (Exception ex)
            {
                _Network?.ConnectionPoint?.Clear();
                _ScanStatus = ScanStatus.NotInitialized;
                Logger.Exception("ModbusRTUCommunicationChannelHandler::InitializeScan:Failed to activate Scan Operation, Error occured during InitializeScan", ex);
                return new FdiStatusCode(ScanServiceErrorCode.NotConnectedToNetwork);
            }
            finally
            {
                Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::InitializeScan:(-)");
            }
            return new FdiStatusCode(ScanServiceErrorCode.Success);
        }


        private void ScanNetwork()
        {
            try
            {
                Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::ScanNetwork:(+)");
                // The port is opened only if no earlier Open succeeded. A failed or throwing Open
                // is only logged, and the loop still runs; each poll then fails or throws for its
                // address.
                if (_CommunicationState != CommunicationState.Connect)
                {
                    try
                    {
                        if (!_ModbusRTUChannelMaster.Open(
                        _ServerConfiguration.RtuComPort,
                        _ServerConfiguration.RtuBaudRate,
                        _ServerConfiguration.RtuParityBit,
                        _ServerConfiguration.RtuStopBit,
                        _ServerConfiguration.RtuConnectTimeout,
                        _ServerConfiguration.RtuRetry))
                        {
                            Logger.LogError($"ModbusRTUCommunicationChannelHandler::ScanNetwork:Failed to connect the device for address , unable to open the serial port");
                        }
                        else
                        {
                            _CommunicationState = CommunicationState.Connect;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception("ModbusRTUCommunicationChannelHandler::ScanNetwork():Exception occurred while opening the serial port", ex);
                    }
                }
                // Set the scan status to in progress.
                _ScanStatus = ScanStatus.InProgress;

                // Each address from start to end inclusive is polled in turn. One device lookup
                // runs per address, and an exception on one address is logged and does not stop
                // the others.
                for(byte address = _ServerConfiguration.RtuScanRangeStart; address <= _ServerConfiguration.RtuScanRangeEnd; address++)
                {
                    // This check runs before every address, so an abort, Reset or Dispose stops
                    // the pass within one poll. Setting NotInitialized lets the next Scan start
                    // over.
                    if (_ScanStatus == ScanStatus.Aborted || _CommunicationState == CommunicationState.UnInitialize)
                    {
                        _ScanStatus = ScanStatus.NotInitialized;
                        return;
                    }

                    Console.WriteLine($"Polling device address : {address}");
                    try
                    {
                        // A null result means no usable reply. Otherwise the result holds the
                        // manufacturer, model and revision, or "Unknown" where they were not read.
                        var identification = GetDeviceIdentificationData(address);
                        if (identification == null)
                        {
                            Console.WriteLine($"device is not live at address ={address}");
                            Logger.LogInfo($"device is not live at address ={address}");
                            continue;
                        }
                        Console.WriteLine($"Device found at address {address}");
                        Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::ScanNetwork:Device found at address {address}");
                        GenericScanResult.GenericConnectionPoint connectionPoint = new GenericScanResult.GenericConnectionPoint();
                        // The address is stored as decimal text, for example 17 becomes "17". That
                        // is the same ASCII form Connect parses from its address argument.
                        connectionPoint.Address = address.ToString();
                        connectionPoint.Identification = identification;
                        _Network.ConnectionPoint.Add(connectionPoint);
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception("ModbusRTUCommunicationChannelHandler::ScanNetwork:Failed to activate Scan Operation, Error occured during InitializeScan", ex);
                    }
                }
                // Reached after the whole range, even if some addresses threw. Scan then reports
                // either the devices found or NoDeviceFound.
                _ScanStatus = ScanStatus.Completed;
                Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::ScanNetwork:(-)");
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusRTUCommunicationChannelHandler::ScanNetwork:Failed to activate Scan Operation, Error occured during InitializeScan", ex);
            }
        }

        public FdiStatusCode ResetScan()
        {
            try
            {
                Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::ResetScan(+)");
                // A pass that is pending or running is marked Aborted, so the scan thread stops at
                // its next address check. A finished or aborted pass goes straight to
                // NotInitialized. NotInitialized and NetworkError are left as they are.
                if (_ScanStatus == ScanStatus.InProgress || _ScanStatus == ScanStatus.Initialized)
                {
                    _ScanStatus = ScanStatus.Aborted;
                    _Network?.ConnectionPoint.Clear();
                }
                else if (_ScanStatus == ScanStatus.Completed || _ScanStatus == ScanStatus.Aborted)
                {
                    _ScanStatus = ScanStatus.NotInitialized;
                    _Network?.ConnectionPoint.Clear();
                }
                Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::ResetScan(-)");
                return new FdiStatusCode(ResetScanServiceErrorCode.Success);
            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusRTUCommunicationChannelHandler::ResetScan",ex);
            }
            // Reached only when an exception was logged above.
            return new FdiStatusCode(ResetScanServiceErrorCode.NotInitialized);
        }

        /// <summary>
        /// This method is used to connect the device who's address is specified by the client.
        /// </summary>
        public FdiStatusCode Connect(byte[] communicationRelId, byte[] address)
        {
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Connect(+)");                                  
           
            try
            {
                // This exception is thrown inside the try block and caught at the bottom, so the
                // caller gets FailedCancelled rather than the exception.
                if (_ModbusRTUChannelMaster == null)
                {
                    throw new ArgumentNullException("Channel Master is null");
                }

                if (communicationRelId == null || communicationRelId.Length == 0)
                {
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Failed to connect the device since communicationRelationId");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
                }

                if (address == null)
                {
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Failed to connect the device, address is null or empty");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidAddress);
                }

                byte deviceAddress = 0;
                try
                {
                    // The address arrives as ASCII decimal text. For example, the bytes of "12"
                    // give 12. Text such as "300" overflows a byte and "ab" is not a number, and
                    // both end as FailedInvalidAddress.
                    deviceAddress = Convert.ToByte(Encoding.ASCII.GetString(address));
                }
                catch (Exception ex)
                {
                    Logger.Exception($"ModbusRTUCommunicationChannelHandler::Connect():Failed to connect the device, device address is invalid ", ex);
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidAddress);
                }

                // Zero is rejected along with anything above the maximum, so only 1 up to the
                // maximum can be bound.
                if (deviceAddress > ModbusConstants.MODBUS_MAX_ADDRESS || deviceAddress <= 0)
                {
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Failed to connect the device, address is invalid, address range should be 1 to 247");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidAddress);
                }

                if (_CommunicationState != CommunicationState.Connect)
                {
                    // The configured parity and stop bits are mapped to the System.IO.Ports enums
                    // by their names. If a name does not match, TryParse leaves the default enum
                    // value, and only a log entry records it.
                    if (!Enum.TryParse(_ServerConfiguration.RtuParityBit.ToString(), out Parity parity))
                    {
                        Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Failed to parse Parity.");
                    }
                    if (!Enum.TryParse(_ServerConfiguration.RtuStopBit.ToString(), out StopBits stopBit))
                    {
                        Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Failed to parse StopBits.");
                    }
                    try
                    {
                        // If Open returns false, Connect ends with FailedCancelled. If Open
                        // throws, the error is only logged and the identification query below
                        // still runs.
                        if (!_ModbusRTUChannelMaster.Open(
                          _ServerConfiguration.RtuComPort,
                          _ServerConfiguration.RtuBaudRate,
                          parity,
                          stopBit,
                          _ServerConfiguration.RtuConnectTimeout,
                          _ServerConfiguration.RtuRetry))
                        {
                            Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Failed to connect the device for address {address[0]}, unable to open the serial port");
                            return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
                        }
                        _CommunicationState = CommunicationState.Connect;
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception($"ModbusRTUCommunicationChannelHandler::Connect():Exception occurred while opening the serial port", ex);
                    }
                }

                // A device must answer the identification query before a relation is bound to it,
                // so connecting to a silent address gives FailedDeviceNotFound.
                if (GetDeviceIdentificationData(deviceAddress) == null)
                {
                    Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Failed to connect the device for address {address[0]}, unable to open the serial port");
                    return new FdiStatusCode(ConnectServiceErrorCode.FailedDeviceNotFound);
                }

                string key = BitConverter.ToString(communicationRelId);
                // A new id is added. The same id with the same address returns Success again. The
                // same id with a different address is refused. Two different ids may point at one
                // address.
                if (!_CommunicationRelationIdMap.ContainsKey(key))
                {
                    _CommunicationRelationIdMap.Add(key, deviceAddress);
                    _CommunicationState = CommunicationState.Connect;
                }
                else
                {
                    if (_CommunicationRelationIdMap[key] != deviceAddress)
                    {
                        Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:communication relation Id already exist");
                        return new FdiStatusCode(ConnectServiceErrorCode.FailedInvalidDeviceIdentification);
                    }
                    else
                    {
                        Logger.LogError($"ModbusRTUCommunicationChannelHandler::Connect:Device already connected");
                        return new FdiStatusCode(ConnectServiceErrorCode.Success);
                    }
                
                }
                Console.WriteLine("Device connected sucessfully at address {0}.", deviceAddress);
            }
            catch (Exception ex)
            {
                Logger.Exception($"ModbusRTUCommunicationChannelHandler::Connect():Exception occurred while performing the Connect", ex);
                return new FdiStatusCode(ConnectServiceErrorCode.FailedCancelled);
            }
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Connect(-)");
            return new FdiStatusCode(ConnectServiceErrorCode.Success);
        }

        /// <summary>
        /// This method is used to disconnect the device who's Comm Releation id is passed by the client
        /// </summary>
        public FdiStatusCode Disconnect(byte[] communicationRelId)
        {
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Disconnect(+)");

            // A null map, which exists before Initialize or after Reset, throws to the caller,
            // because Disconnect has no try block.
            if (_CommunicationRelationIdMap == null || communicationRelId == null || communicationRelId.Length == 0)
                throw new ArgumentNullException("communicationRelId");
            string key = BitConverter.ToString(communicationRelId);
            // A missing master is only logged. The state check below still decides the result.
            if (_ModbusRTUChannelMaster == null)
            {
                Logger.LogError($"ModbusRTUCommunicationChannelHandler::Disonnect:Unable to disconnect the device, Failed to disconnect the channel.");
            }
            // Disconnect needs the channel to have opened the port at least once. Otherwise there
            // is nothing to end.
            if (_CommunicationState != CommunicationState.Connect)
            {
                Logger.LogError(string.Format($"ModbusRTUCommunicationChannelHandler::Disonnect:Unable to disconnect the device, there is no connected device is connected."));
                return new FdiStatusCode(DisconnectServiceErrorCode.NoExistingComm);
            }
            if (!_CommunicationRelationIdMap.ContainsKey(key))
            {
                Logger.LogError(string.Format($"ModbusRTUCommunicationChannelHandler::Disonnect:Unable to disconnect the device, there is no connected device of communication relation Id {communicationRelId[0]}"));
                return new FdiStatusCode(DisconnectServiceErrorCode.InvalidCommRelId);
            }
            // Only the binding is removed. The port stays open and the state stays Connect, so
            // other relations keep working.
            _CommunicationRelationIdMap.Remove(key);
            Console.WriteLine("Device disconnected sucessfully.");
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Disconnect(-)");
            return new FdiStatusCode(DisconnectServiceErrorCode.Success);
        }

        /// <summary>
        /// This method is used to transfer the request from the client and returns the response data.
        /// </summary>
        public FdiStatusCode Transfer(byte[] communicationRelId, string header, byte[] requestData, EddDataTypeInfo[] requestDataTypes,
            EddDataTypeInfo[] responseDataTypes, out byte[] responseData, out byte[] responseCodes)
        {
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Transfer(+)");
            FdiStatusCode transferStatus = new FdiStatusCode(TransferServiceErrorCode.Success);
            responseData = null;
            // responseCodes[0] receives the driver status of a failed exchange, while the returned
            // status stays Success. The caller must check both.
            responseCodes = new byte[1];
            string key = communicationRelId == null ? null : BitConverter.ToString(communicationRelId);
            // The id must already be bound by Connect. For example, an id that was never connected
            // or was disconnected gives InvalidCommRelId before any frame is built.
            if ((communicationRelId == null || communicationRelId.Length == 0) || _CommunicationRelationIdMap == null || !_CommunicationRelationIdMap.ContainsKey(key))
            {
                return new FdiStatusCode(TransferServiceErrorCode.InvalidCommRelId);
            }
            if (_ModbusRTUChannelMaster == null)
            {
                Logger.LogError($"ModbusRTUCommunicationChannelHandler::Transfer:Failed to process the request, channel is not initialized");
                return new FdiStatusCode(TransferServiceErrorCode.NoExistingComRelation);
            }

            try
            {
                // Prepare the request message by converting the request object.               
                var requestMessage = ToModbusFrame(header);
                requestMessage.SlaveAddress = GetSlaveAddress(communicationRelId);
                requestMessage.RequestData = requestData;
                // The request bytes are checked against the declared EDD type sizes before
                // anything is sent. A mismatch returns InvalidSendDataContent without touching the
                // bus.
                var isRequestDataValid = ValidateData(requestMessage, requestData, requestDataTypes);
                if (!isRequestDataValid)
                {
                    Logger.LogError(string.Format($"ModbusRTUCommunicationChannelHandler::Transfer:Request data {BitConverter.ToString(requestData)} doesn't match with EDDDataTypes, return error"));
                    return new FdiStatusCode(TransferServiceErrorCode.InvalidSendDataContent);
                }
                var request = requestMessage.GetRequest();

                // Perform transfer operation.
                var asyncOperation = _ModbusRTUChannelMaster.Transfer(Guid.NewGuid(), request);

                var asyncOperationInternal = asyncOperation as AsyncOperation<ModbusResponse>;

                // Wait for the response.
                if (asyncOperation != null)
                {
                    // The calling thread blocks here until the driver completes the exchange.
                    asyncOperationInternal.AsyncWaitHandle.WaitOne();
                    if (FdiStatusCode.IsError(asyncOperationInternal.Result.StatusCode))
                    {
                        // The driver status is cast to a byte, which keeps its lowest 8 bits, and
                        // stored for the caller.
                        responseCodes[0] = (byte)asyncOperationInternal.Result.StatusCode;
                        return transferStatus;
                    }
                    else
                    {
                        var responseMessage = Parse(asyncOperationInternal.Result.Data);
                        // responseData is assigned before validation, so the caller still receives
                        // the reply bytes when InvalidReceiveDataContent is returned. Write-echo
                        // replies leave it null, which ValidateData accepts.
                        responseData = responseMessage.ResponseData;
                        var isResponseDataValid = ValidateData(responseMessage, responseData, responseDataTypes);
                        if (!isResponseDataValid)
                        {
                            Logger.LogError(string.Format($"ModbusRTUCommunicationChannelHandler::Transfer:Response data {BitConverter.ToString(responseData)} doesn't match with EDDDataTypes, return error"));
                            return new FdiStatusCode(TransferServiceErrorCode.InvalidReceiveDataContent);
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Logger.Exception("ModbusRTUCommunicationChannelHandler::Transfer:Exception occured while processing transfer request", ex);
                return new FdiStatusCode(TransferServiceErrorCode.CancelledbyCaller);
            }
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::Transfer(-)");
            return transferStatus;
        }

        private GenericScanResult.GenericIdentification GetDeviceIdentificationData(byte address)
        {
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::GetDeviceIdentificationData(+)");
            // Fields keep "Unknown" when a read answers with BadUnknownResponse or does not
            // contain the requested object.
            var identification = new GenericScanResult.GenericIdentification
            {
                Manufacturer = "Unknown",
                Tag = "Unknown",
                SerialNumber = "Unknown",
                DeviceModel = "Unknown"
            };
            // One frame is reused for three identification reads that differ only in ReadAddress.
            // The replies fill, in order, Manufacturer, DeviceModel and DeviceRevision.
            var modbusFrame = new ModbusFrame() { SlaveAddress = address, FunctionCode = (byte)ModbusFunctionCodes.GenericEncapsulationInterfaceTransport, SubFunction = (byte)ModbusMeiType.ReadIdentification, ReadAddress = 0x0100 };
            var request = modbusFrame.GetRequest();
            ModbusFrame responseMessage = null;
            var operation = (_ModbusRTUChannelMaster.Transfer(Guid.NewGuid(), request) as AsyncOperation<ModbusResponse>);
            operation.AsyncWaitHandle.WaitOne();
            if (operation == null || operation.Result == null)
            {
                Logger.LogError($"ModbusRTUCommunicationChannelHandler::GetDeviceIdentificationData:Unable to get Device identification data.");
                return null;
            }

            if (operation.IsCompleted)
            {
                responseMessage = Parse(operation.Result.Data);
            }
            Logger.LogInfo($"ModbusRTUCommunicationChannelHandler::GetDeviceIdentification:Request for address {address} is sucess with Status Code {operation?.Result?.StatusCode}");
            // Each read follows the same rule. A good status takes the object keyed by request
            // byte 4. An error status other than BadUnknownResponse means no device, so null is
            // returned. BadUnknownResponse keeps the default and moves on to the next read.
            if (FdiStatusCode.IsGood(operation.Result.StatusCode) && responseMessage != null)
            {
                identification.Manufacturer = FdiStatusCode.IsGood(operation.Result.StatusCode) && responseMessage.DeviceIdentificatinData.ContainsKey(request[4]) ? responseMessage.DeviceIdentificatinData[request[4]] : "Unknown";
            }
            else if (FdiStatusCode.IsError(operation.Result.StatusCode) && operation.Result.StatusCode != (uint)ModbusStatusCodes.BadUnknownResponse)
            {
                return null;
            }
            // The second read is made only after the first gave a good status or
            // BadUnknownResponse.
            modbusFrame.ReadAddress = 0x0101;
            request = modbusFrame.GetRequest();
            operation = (_ModbusRTUChannelMaster.Transfer(Guid.NewGuid(), request) as AsyncOperation<ModbusResponse>);
            operation.AsyncWaitHandle.WaitOne();
            if (operation == null || operation.Result == null)
            {
                return null;
            }

            if (operation.IsCompleted)
            {
                responseMessage = Parse(operation.Result.Data);
            }
            if (FdiStatusCode.IsGood(operation.Result.StatusCode) && responseMessage != null && responseMessage.DeviceIdentificatinData.ContainsKey(request[4]))
            {
                identification.DeviceModel = responseMessage.DeviceIdentificatinData[request[4]];
            }
            else if (FdiStatusCode.IsError(operation.Result.StatusCode) && operation.Result.StatusCode != (uint)ModbusStatusCodes.BadUnknownResponse)
            {
                return null;
            }
            modbusFrame.ReadAddress = 0x0102;
            request = modbusFrame.GetRequest();
            operation = (_ModbusRTUChannelMaster.Transfer(Guid.NewGuid(), request) as AsyncOperation<ModbusResponse>);
            operation.AsyncWaitHandle.WaitOne();
            if (operation == null || operation.Result == null)
            {
                return null;
            }

            if (operation.IsCompleted)
            {
                responseMessage = Parse(operation.Result.Data);
            }

            if (FdiStatusCode.IsGood(operation.Result.StatusCode) && responseMessage != null && responseMessage.DeviceIdentificatinData.ContainsKey(request[4]))
            {
                // The revision text is read as a whole number first, so "3" gives 3. If that
                // fails, it is read as a version, so "2.1" gives its major part 2. Text that fits
                // neither throws to the caller, where the scan skips the address and Connect
                // returns FailedCancelled.
                if(!ushort.TryParse(responseMessage.DeviceIdentificatinData[request[4]], out ushort deviceRevision))
                {
                    Logger.LogError("ModbusRTUCommunicationChannelHandler::GetDeviceIdentificationData: Unable to parse the Device Revision.");                    
                    Version revision = new Version(responseMessage.DeviceIdentificatinData[request[4]].ToString());                   
                    deviceRevision = (ushort)revision.Major;
                }
                identification.DeviceRevision = deviceRevision;
            }
            else if (FdiStatusCode.IsError(operation.Result.StatusCode) && operation.Result.StatusCode != (uint)ModbusStatusCodes.BadUnknownResponse)
            {
                return null;
            }
            // Reached only when none of the three reads returned a hard error.
            return identification;

        }

        /// <summary>
        /// Reads a reply frame in order: slave address, function code, then a layout chosen by the
        /// function code. A null buffer gives null. An unknown function code throws.
        /// </summary>
        internal static ModbusFrame Parse(byte[] buffer)
        {
            ModbusFrame requestMessage = new ModbusFrame();
            if (buffer == null)
            {
                Logger.LogError($"Response data buffer is empty");
                return null;
            }
            using (var ms = new MemoryStream(buffer))
            {  
                requestMessage.SlaveAddress = (byte)ms.ReadByte();
                requestMessage.FunctionCode = (byte)ms.ReadByte();

                // When the reply's function code carries every bit of the Error flag, the frame is
                // an exception reply whose only payload is one error code byte.
                var code = requestMessage.FunctionCode & (byte)ModbusFunctionCodes.Error;
                if (code == (byte)ModbusFunctionCodes.Error)
                {
                    requestMessage.ErrorCode = (byte)ms.ReadByte();
                    requestMessage.IsErrorFrame = true;
                }
                else
                {                    
                    switch (requestMessage.FunctionCode)
                    {
                        case (byte)ModbusFunctionCodes.ReadCoils:
                        case (byte)ModbusFunctionCodes.ReadInput:
                        case (byte)ModbusFunctionCodes.ReadHoldingRegisters:
                        case (byte)ModbusFunctionCodes.ReadInputRegisters:
                            // Read replies carry a byte count followed by that many data bytes.
                            // For example, count 4 reads the next 4 bytes. A short buffer leaves
                            // the unread tail zero, because MemoryStream.Read returns fewer bytes.
                            requestMessage.DataCount = (byte)ms.ReadByte();
                            requestMessage.ResponseData = new byte[requestMessage.DataCount];
                            ms.Read(requestMessage.ResponseData, 0, requestMessage.DataCount);
                            break;
                        case (byte)ModbusFunctionCodes.WriteCoil:
                            byte[] wAddress = new byte[2];
                            ms.Read(wAddress, 0, 2);                           
                            requestMessage.WriteAddress = BitConverter.ToUInt16(wAddress, 0);
                            byte[] coilValue = new byte[2];
                            ms.Read(coilValue, 0, 2);
                            requestMessage.ResponseData = new byte[1];                            
                            // The result is one byte: 0xFF when the echoed coil value is FF 00,
                            // and 0x00 for anything else.
                            requestMessage.ResponseData = IsCoilOn(coilValue) ? new byte[] { 0xFF } : new byte[1];
                            break;
                        case (byte)ModbusFunctionCodes.WriteSingleRegister:
                            byte[] registerAddress = new byte[2];
                            ms.Read(registerAddress, 0, 2);
                            requestMessage.WriteAddress = BitConverter.ToUInt16(registerAddress, 0);
                            requestMessage.ResponseData = new byte[2];
                            ms.Read(requestMessage.ResponseData, 0, 2);
                            break;
                        case (byte)ModbusFunctionCodes.ReadExceptionStatus:
                            requestMessage.ResponseData = new byte[1];
                            ms.Read(requestMessage.ResponseData, 0, 1);
                            break;
                        case (byte)ModbusFunctionCodes.CommEventCounter:
                            requestMessage.ResponseData = new byte[4];
                            ms.Read(requestMessage.ResponseData, 0, 4);
                            break;
                        case (byte)ModbusFunctionCodes.GetCommunicationEventLog:
                            // The byte count at offset 2 sets how many bytes from offset 3 are
                            // copied into a fixed 70-byte array. The stream position is not used
                            // in this case.
                            requestMessage.ResponseData = new byte[70];
                            var frame = ms.ToArray();
                            Array.Copy(frame, 3, requestMessage.ResponseData, 0, frame[2]);
                            break;
                        case (byte)ModbusFunctionCodes.ReadFileRecord:
                        case (byte)ModbusFunctionCodes.WriteFileRecord:
                            var count = (byte)ms.ReadByte();
                            requestMessage.ResponseData = new byte[count];
                            ms.Read(requestMessage.ResponseData, 0, count);
                            break;
                        case (byte)ModbusFunctionCodes.Diagnostics:
                            byte[] subFunction = new byte[2];
                            ms.Read(subFunction, 0, 2);
                            requestMessage.SubFunction = BitConverter.ToUInt16(subFunction, 0);
                            // The data length is the buffer length minus 6. For example, a 10-byte
                            // buffer yields 4 data bytes after the 4 bytes already read.
                            int len = buffer.Length - 2/*Function code*/ - 4/*Address*/;
                            requestMessage.ResponseData = new byte[len];
                            ms.Read(requestMessage.ResponseData, 0, len);
                            break;
                        case (byte)ModbusFunctionCodes.WriteMultipleCoils:
                        case (byte)ModbusFunctionCodes.WriteMultipleRegisters:
                            byte[] writeAddress = new byte[2];
                            ms.Read(writeAddress, 0, 2);
                            // Multiple-write replies echo only the start address and count.
                            // ResponseData stays null, which Transfer's validation accepts.
                            requestMessage.WriteAddress = BitConverter.ToUInt16(writeAddress, 0);
                            writeAddress = new byte[2];
                            ms.Read(writeAddress, 0, 2);
                            requestMessage.WriteCount = BitConverter.ToUInt16(writeAddress, 0);
                            break;
                        case (byte)ModbusFunctionCodes.MaskWriteRegister:
                            byte[] maskReg = new byte[2];
                            ms.Read(maskReg, 0, 2);
                            requestMessage.WriteAddress = BitConverter.ToUInt16(maskReg, 0);
                            maskReg = new byte[2];
                            ms.Read(maskReg, 0, 2);
                            // The AND and OR masks are read as signed 16-bit values after the
                            // register address.
                            requestMessage.AndMask = BitConverter.ToInt16(maskReg, 0);
                            maskReg = new byte[2];
                            ms.Read(maskReg, 0, 2);
                            requestMessage.OrMask = BitConverter.ToInt16(maskReg, 0);
                            break;
                        case (byte)ModbusFunctionCodes.GenericEncapsulationInterfaceTransport://Read Device identification
                            List<byte> responseDatas = new List<byte>();
                            // Device identification replies carry the MEI type, the id code, the
                            // conformity level, more-follows, the next object id and the object
                            // count, followed by each object as id, length and bytes. ResponseData
                            // keeps everything from the conformity level on.
                            requestMessage.MeiType = (byte)ms.ReadByte();                           
                            requestMessage.DevIdCode = (byte)ms.ReadByte();                           
                            requestMessage.ConfirmityLevel = (byte)ms.ReadByte();
                            responseDatas.Add(requestMessage.ConfirmityLevel);
                            requestMessage.MoreFollows = (byte)ms.ReadByte();
                            responseDatas.Add(requestMessage.MoreFollows);
                            requestMessage.NextObjectId = (byte)ms.ReadByte();
                            responseDatas.Add(requestMessage.NextObjectId);
                            requestMessage.NoOfObjects = (byte)ms.ReadByte();
                            responseDatas.Add(requestMessage.NoOfObjects);
                            byte objId = 0;                            
                            byte objLen = 0;
                            requestMessage.DeviceIdentificatinData = new Dictionary<byte, string>();
                            for(var i =0;i<requestMessage.NoOfObjects;i++)
                            {
                                objId = (byte)ms.ReadByte();
                                responseDatas.Add(objId);
                                objLen = (byte)ms.ReadByte();
                                responseDatas.Add(objLen);
                                byte[] bufferData = new byte[objLen];
                                ms.Read(bufferData, 0, objLen);
                                responseDatas.AddRange(bufferData.ToList());
                                var svalue = ParseToString(bufferData);
                                // A repeated object id overwrites the earlier value. For example,
                                // object 0 with length 3 and the bytes A, B, C stores 0 → "ABC".
                                if (requestMessage.DeviceIdentificatinData.ContainsKey(objId))
                                {
                                    requestMessage.DeviceIdentificatinData[objId] = svalue;
                                }
                                else
                                    requestMessage.DeviceIdentificatinData.Add(objId, svalue);
                            }
                            requestMessage.ResponseData = responseDatas.ToArray();
                            break;
                        default:
                            // Transfer catches this and returns CancelledbyCaller. During a scan,
                            // the per-address catch logs it and moves on.
                            throw new Exception(string.Format($"Unable to parse the request data, Invalid function code"));
                    }
                }
                return requestMessage;
            }

        }

        /// <summary>
        /// Only the exact pair FF 00 counts as on. For example, 00 00 and FF FF both give false.
        /// </summary>
        private static bool IsCoilOn(byte[] data)
        {
            if (data[0] == 0xFF && data[1] == 0x00)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs when the master raises IoException. Only a running pass is changed, so the scan
        /// loop stops at its next check. Other states are left alone.
        /// </summary>
        private void OnChannelIoException()
        {
            if (_ScanStatus == ScanStatus.InProgress)
            {
                _ScanStatus = ScanStatus.Aborted;
            } 
        }       
        /// <summary>
        /// Each byte becomes the character with the same code, and leading and trailing spaces and
        /// NULs are trimmed. For example, the bytes of "AB" followed by two zeros give "AB".
        /// </summary>
        private static string ParseToString(byte[] bufferData)
        {
            char[] chars = new char[bufferData.Length];

            for (int i = 0; i < bufferData.Length; i++)
                chars[i] = (char)bufferData[i];

            string sValue = new string(chars);
            return sValue.Trim(' ', '\0');
        }


        #region Header

        /// <summary>
        /// Splitting on '=', '"' and space puts each value two tokens after its key. For example,
        /// FUNCTION="3" READ_ADDRESS="100" gives FUNCTION, empty, 3, empty, READ_ADDRESS, empty,
        /// 100, empty.
        /// </summary>
        internal static ModbusFrame ToModbusFrame(string header)
        {
            char[] propertyDelimiter = { '=', '"', ' ' };
            string[] headers = header.Split(propertyDelimiter);
            ModbusFrame requestMessage = new ModbusFrame();
            // count follows the index of the current token, so headers[count + 2] is the value. In
            // the example, FUNCTION sits at 0 with "3" at 2, and READ_ADDRESS sits at 4 with "100"
            // at 6.
            int count = 0;
            foreach (var h in headers.ToList())
            {
                if (string.IsNullOrEmpty(h))
                {
                    count++;
                }
                else
                {
                    switch (h)
                    {
                        case "FUNCTION":
                            // Values are parsed as decimal. A value that does not parse leaves
                            // that property unset.
                            if (!byte.TryParse(headers[count + 2], out byte fc))
                            {
                                continue;
                            }                           
                            requestMessage.FunctionCode = fc;
                            break;
                        case "SUBFUNCTION":
                            if (!ushort.TryParse(headers[count + 2], out ushort sfc))
                            {
                                continue;
                            }
                            requestMessage.SubFunction = sfc;
                            break;
                        case "READ_ADDRESS":
                            if (!ushort.TryParse(headers[count + 2], out ushort st))
                            {
                                continue;
                            }
                            requestMessage.ReadAddress = st;
                            break;
                        case "READ_COUNT":
                            if (!ushort.TryParse(headers[count + 2], out ushort rc))
                            {
                                continue;
                            }
                            requestMessage.ReadCount = rc;
                            break;
                        case "WRITE_ADDRESS":
                            if (!ushort.TryParse(headers[count + 2], out ushort address))
                            {
                                continue;
                            }
                            requestMessage.WriteAddress = address;
                            break;
                        case "WRITE_COUNT":
                            if (!ushort.TryParse(headers[count + 2], out ushort wc))
                            {
                                continue;
                            }
                            requestMessage.WriteCount = wc;
                            break;                       
                    }
                    count++;
                }
            }
            // A header with no FUNCTION, or with FUNCTION 0, yields null instead of a frame.
            if (requestMessage.FunctionCode == default(byte))
                return null;
            return requestMessage;
        }

        #endregion

        internal static bool ValidateData(ModbusFrame modbusFrame, byte[] data, EddDataTypeInfo[] dataType)
        {
            // Missing data or an empty type list counts as valid, so no check is made.
            if (data == null || dataType.Length == 0)
                return true;
            // Coil and discrete input data only has to be non-empty, because its byte count is not
            // compared with the type sizes.
            if (modbusFrame.FunctionCode == (byte)ModbusFunctionCodes.ReadCoils || modbusFrame.FunctionCode == (byte)ModbusFunctionCodes.ReadInput)
            {
                if (data.Length != 0)
                    return true;
            }
            if (modbusFrame.FunctionCode == (byte)ModbusFunctionCodes.GenericEncapsulationInterfaceTransport)
            {
                return true;
            }
            // For other functions, the summed sizes of the declared types must equal the data
            // length. For example, sizes 2 and 4 require exactly 6 bytes.
            if (!dataType.Sum(edd => edd.Size).Equals(data.Length))
                return false;
            return true;
        }

        private byte GetSlaveAddress(byte[] communicationRelId)
        {
            // Returns 0 for a null id, a null map or an unbound id. Transfer checks the binding
            // beforehand, so there it gets the mapped address.
            byte address = 0;
            if (communicationRelId == null)
            {
                Logger.LogError($"ModbusRTUCommunicationChannelHandler::GetSlaveAddress: InputArgument is null, Communication Relation Id is invalid");
                return address;
            }
            string key = BitConverter.ToString(communicationRelId);
            if (_CommunicationRelationIdMap == null)
            {
                return address;
            }
            if (_CommunicationRelationIdMap.ContainsKey(key))
            {
                address = _CommunicationRelationIdMap[key];
            }
            return address;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.Collect();
        }

        private void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Clearing the scan and communication state first makes a running scan loop exit
                // at its next address check.
                _ScanStatus = ScanStatus.NotInitialized;
                _CommunicationState = CommunicationState.UnInitialize;
                _CommunicationRelationIdMap?.Clear();
                _CommunicationRelationIdMap = null;
                if (_ModbusRTUChannelMaster != null)
                {
                    // The handler is removed before the master is disposed and dropped, so a late
                    // port error no longer reaches this object.
                    _ModbusRTUChannelMaster.IoException -= OnChannelIoException;
                    _ModbusRTUChannelMaster.Dispose();
                    _ModbusRTUChannelMaster = null;
                }
                if (_PollDeviceThread != null)
                {
                    try
                    {
                        // The field is set to null only when Abort returns. If Abort throws, only
                        // the error is logged and the reference stays.
                        _PollDeviceThread.Abort();
                        _PollDeviceThread = null;
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Failed to abort polling thread " + ex.Message);
                    }
                }
            }
        }


    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CdbServices.FfLib.Interfaces;
using Velledex.Communication.CommonImplementationXP;
using Velledex.Communication.CommonInterfacesXP;
using Velledex.Communication.Ff.Interfaces;
using ResponseBase = Velledex.CdbServices.FfLib.Interfaces.FfLibResultBase;

namespace Velledex.Communication.Ff.Implementation
{
    /// <summary>
    /// Host communications class providing APIs for the Trex FF environment.
    /// </summary>
    public class TrexFfHostComm : FfHostCommBase, ITrexFfHostComm
    {
        /// <summary>
        /// Keys looked up in the HSI configuration; HostInitialize reads the logging, node address,
        /// PD tag and device id keys. The remaining names are published for callers that build the
        /// configuration.
        /// </summary>
        public static readonly string SerialComPort = "SerialComPort";
        public static readonly string HandheldDeviceId = "HandheldDeviceId";
        public static readonly string HandheldPdTag = "HandheldPdTag";
        public static readonly string HandheldNodeAddress = "HandheldNodeAddress";
        public static readonly string FirstUnpolledNodeId = "FirstUnpolledNodeId";
        public static readonly string NumConsecUnpolledNodeId = "NumConsecUnpolledNodeId";
        public static readonly string CommLoggingEnabled = "CommLoggingEnabled";
        public static readonly string DiagnosticLoggingFolder = "DiagnosticLoggingFolder";
        public static readonly string MaxOutstandingRequests = "MaxOutstandingRequests";

        #region Private Members
        /// <summary>
        /// Static, so it is shared by every instance. OnHostUploadComplete sets it. As an
        /// AutoResetEvent it releases one waiter per Set and then resets itself.
        /// </summary>
        private static readonly AutoResetEvent FfHostUploadCallbackCompletedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Static lock objects, so identify, read and write requests are each serialized across all
        /// instances. A read and a write can still run at the same time, because they take
        /// different locks.
        /// </summary>
        private static readonly object SyncIdentifyRequest = new object();
        private static readonly object SyncReadRequest = new object();
        private static readonly object SyncWriteRequest = new object();
     
        private readonly ILogger _logger;
        private readonly IFfLib _ffLib;
        private string _trexDeviceId;
        private string _trexHostTag;
        private byte _trexNodeAddress;
        #endregion

        #region Events

        /// <summary>
        /// Trex FF Communication NewLiveList event.  Fired when a new live list has been received.
        /// </summary>
        public event Action<LiveListResult> NewLiveList;

        /// <summary>
        /// Trex FF Communication DeviceUploadComplete event. Fired when a device upload has been completed.
        /// </summary>
        public event Action<EventDeviceUploadCompleteSpecifier> DeviceUploadComplete;

        /// <summary>
        /// Trex FF Communication DeviceUploadAborted event. Fired when a device upload has been aborted.
        /// </summary>
        public event Action<EventDeviceUploadAbortedSpecifier> DeviceUploadAborted;

        /// <summary>
        /// Trex FF Communication SystemManagementError event. Fired when a System Management error has occurred (FFLib).
        /// </summary>
        public event Action<EventSystemManagementErrorSpecifier> SystemManagementError;

        /// <summary>
        /// Trex FF Communication NewNode event. .Fired when a new node is found on the network.
        /// </summary>
        public event Action<EventNewNodeSpecifier> NewNode;

        /// <summary>
        /// Trex FF Communication NewLAS event. Fired when a new Link Active Scheduler (LAS) has been determined.
        /// </summary>
        public event Action<EventNewLasSpecifier> NewLas;

        /// <summary>
        /// Triggered when the block static data has changed.
        /// </summary>
        public event Action<EventNewBlockStaticRevSpecifier> BlockStaticDataChanged;

        /// <summary>
        /// Triggered when the block static data has changed and a reread needs to be done.
        /// </summary>
        public event Action<EventNewBlockStaticRevSpecifier> BlockStaticDataChangedAndReread;

        /// <summary>
        /// Triggered when a device's upload state changes
        /// </summary>
        public event Action<EventNewUploadStateSpecifier> NewUploadState;

        /// <summary>
        /// Trex FF Communication HostDisconnect event. Fired when a device has been disconnected and the comm controller is trying to reconnect.
        /// </summary>
        public event Action<HostDisconnectResult> HostDisconnect;

        /// <summary>
        /// This event is fired when Trex FF comms shutdown has been completed.
        /// </summary>
        public event Action ShutdownCompleted;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ffLib">Reference to the FFLib used for FF communication</param>
        /// <param name="logger">Reference to the logger for writing trace / error information</param>
        public TrexFfHostComm(IFfLib ffLib, ILogger logger) : base()
        {
            // Both dependencies are required. Every request path dereferences them without further
            // null checks.
            if (ffLib == null)
            {
                throw new ArgumentNullException("ffLib");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _ffLib = ffLib;
            _logger = logger;
            // Until HostInitialize runs, the handheld identity is empty with node address 0. The
            // request paths refuse work while Initialized is false.
            _trexDeviceId = string.Empty;
            _trexHostTag = string.Empty;
            _trexNodeAddress = 0;
            Initialized = false;
        }

        #endregion // Constructor

        #region Comm Controller FF Stk HSI Interface - services supplied by the FF Communication plug in  (IFfCommHost interface)

        #region Comm Controller FF Stk HSI Interface - Method Needed by the Comm Controller for FF

        /// <summary>
        /// Read parameter request implementation on the host side
        /// </summary>
        /// <param name="ffReadSpecifier">Read Specifier</param>
        protected override void HostReadParamRequest(FfHostSpecifier ffReadSpecifier)
        {
            // Argument faults throw. A call made before initialization instead returns with
            // FfCompletionState set to RequestFailure, so callers must check that state as well as
            // catch exceptions.
            if (ffReadSpecifier == null)
            {
                throw new ArgumentNullException("ffReadSpecifier");
            }
            if (ffReadSpecifier.DeviceCommSettings == null)
            {
                throw new ArgumentNullException("ffReadSpecifier.DeviceCommSettings");
            }
            FfReadParamRequest ffReadParamRequest = ffReadSpecifier.FfRequest as FfReadParamRequest;
            if (ffReadParamRequest == null)
            {
                throw new ArgumentNullException("ffReadParamRequest");
            }
            if (!Initialized)
            {
                ffReadSpecifier.FfCompletionState = HsiRequestCompletion.RequestFailure;
                _logger.Log(new LogEntry("HostReadParamRequest Error (Not Initialized)", new List<string>(), null, TraceEventType.Error));
                return;
            }
            // The null checks and the Initialized check happen outside the lock. Only the
            // diagnostic logging and the library call are serialized.
            lock (SyncReadRequest)
            {
                // A missing "DeviceId" setting yields null, which is passed to the library
                // unchanged.
                string deviceId = ffReadSpecifier.DeviceCommSettings.Get<string>("DeviceId", null);
                FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatReadRequest(deviceId, ffReadParamRequest.ObjectIndex, ffReadParamRequest.SubIndex));

                // Narrowing casts: ObjectIndex is truncated to 16 bits and SubIndex to 8 bits
                // without a range check. For example, an index of 0x1_0005 would be sent as
                // 0x0005.
                ReadSpecifier readSpecifier = new ReadSpecifier(deviceId,
                    (ushort)ffReadParamRequest.ObjectIndex,
                    (byte)ffReadParamRequest.SubIndex,
                    VfdEnum.Active);
                ResponseDataResult response = _ffLib.ReadParameter(readSpecifier);

                // Three outcomes. Ok copies the data. ResponseError is still reported as
                // RequestSuccess, with the device's error class, code and additional code
                // attached. Any other status marks RequestFailure and throws.
                if (response.FfLibStatus == FflibErrorCodes.Ok)
                {
                    ffReadSpecifier.FfCompletionState = HsiRequestCompletion.RequestSuccess;
                    // ResponseBytes is left untouched when the response is empty, so it keeps
                    // whatever value the specifier held before.
                    if (response.ResponseData.Length > 0)
                    {
                        ffReadSpecifier.ResponseBytes = new byte[response.ResponseData.Length];
                        response.ResponseData.CopyTo(ffReadSpecifier.ResponseBytes, 0);
                        FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatSuccessfulReadResponse(deviceId, ffReadSpecifier.ResponseBytes));
                    }
                }
                else if (response.FfLibStatus == FflibErrorCodes.ResponseError)
                {
                    // The bus transaction completed and the device answered with an error. The
                    // caller reads ErrorClass and ErrorCode to tell this apart from a real
                    // success.
                    ffReadSpecifier.FfCompletionState = HsiRequestCompletion.RequestSuccess;
                    ffReadSpecifier.ErrorClass = response.CnfErrorResponse.ErrorClass;
                    ffReadSpecifier.ErrorCode = response.CnfErrorResponse.ErrorCode;
                    // AddCode is set only when the device supplied one; otherwise it keeps its
                    // prior value. The cast keeps only the low byte.
                    if (response.CnfErrorResponse.HaveAdditionalCode)
                        ffReadSpecifier.AddCode = (byte)response.CnfErrorResponse.AdditionalCode;
                    if (response.ResponseData.Length > 0)
                    {
                        ffReadSpecifier.ResponseBytes = new byte[response.ResponseData.Length];
                        response.ResponseData.CopyTo(ffReadSpecifier.ResponseBytes, 0);
                    }
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatFmsError(deviceId, ffReadSpecifier));
                }
                else
                {
                    ffReadSpecifier.FfCompletionState = HsiRequestCompletion.RequestFailure;
                    var descr = $"FFLib encountered an error. {response.FfLibStatus} : {response.FfLibStatusString} Error type: {response.FfLibStatusType} during read of index {ffReadParamRequest.ObjectIndex}";
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, descr);
                    // DisconnectCheck runs before the throw, so a status of
                    // DeviceConsideredOffline still raises HostDisconnect from a read.
                    DisconnectCheck(response, deviceId);
                    throw new StatusException(new Status(0, StatusType.Error), descr);
                }
                // This runs after the specifier has been filled, so callers see the result before
                // any disconnect event is queued.
                DisconnectCheck(response, deviceId);
            }
        }

        /// <summary>
        /// Raises HostDisconnect for a device that is offline, or that answered error class 4, code
        /// 0. It handles read results and write results separately by their runtime type. Other
        /// result types are ignored.
        /// </summary>
        private void DisconnectCheck(ResponseBase result, string deviceId)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }
            if (result is ResponseDataResult)
            {
                // The && operators bind tighter than ||, so this reads as: offline, OR (an error
                // response exists AND the status is ResponseError AND class 4 AND code 0). The
                // CnfErrorResponse null test comes first so the class and code are never read from
                // null.
                if (((ResponseDataResult)result).FfLibStatus == FflibErrorCodes.DeviceConsideredOffline || ((OdResponseBase)result).CnfErrorResponse != null && ((ResponseDataResult)result).FfLibStatus == FflibErrorCodes.ResponseError && ((OdResponseBase)result).CnfErrorResponse.ErrorClass == 4 && ((OdResponseBase)result).CnfErrorResponse.ErrorCode == 0) // Error Class 4, error code 0 - means DD is not available - fms status Byte 4 		0x20 FMS_DD_NOT_LOADED; fspec_local.h FMS_DD_NOT_LOADED = 0x20
                {
                    // Publishing is queued to the thread pool, so this returns before any handler
                    // has run, even while the caller's request lock is held.
                    PublishHostDisconnect(new HostDisconnectResult(deviceId));
                    return;
                }
            }
            if (result is WriteParamResult)
            {
                // The same condition applied to write results. Checking the write type separately
                // keeps the cast valid if the two result types are unrelated.
                if (((WriteParamResult)result).FfLibStatus == FflibErrorCodes.DeviceConsideredOffline || ((WriteParamResult)result).CnfErrorResponse != null && ((WriteParamResult)result).FfLibStatus == FflibErrorCodes.ResponseError && ((WriteParamResult)result).CnfErrorResponse.ErrorClass == 4 && ((WriteParamResult)result).CnfErrorResponse.ErrorCode == 0) // Error Class 4, error code 0 - means DD is not available - fms status Byte 4 		0x20 FMS_DD_NOT_LOADED; fspec_local.h FMS_DD_NOT_LOADED = 0x20
                    PublishHostDisconnect(new HostDisconnectResult(deviceId));
            }
        }

        /// <summary>
        /// Write parameter implementation on the host side
        /// </summary>
        /// <param name="ffWriteSpecifier">Write specifier</param>
        protected override void HostWriteParamRequest(FfHostSpecifier ffWriteSpecifier)
        {
            // Mirrors HostReadParamRequest. Argument faults throw, and a call made before
            // initialization returns RequestFailure.
            if (ffWriteSpecifier == null)
            {
                throw new ArgumentNullException("ffWriteSpecifier");
            }
            if (ffWriteSpecifier.DeviceCommSettings == null)
            {
                throw new ArgumentNullException("ffWriteSpecifier.DeviceCommSettings");
            }
            FfWriteParamRequest ffWriteParamRequest = ffWriteSpecifier.FfRequest as FfWriteParamRequest;
            if (ffWriteParamRequest == null)
            {
                throw new ArgumentNullException("ffWriteParamRequest");
            }
            if (!Initialized)
            {
                ffWriteSpecifier.FfCompletionState = HsiRequestCompletion.RequestFailure;
                _logger.Log(new LogEntry("HostWriteParamRequest Error (Not Initialized)", new List<string>(), null, TraceEventType.Error));
                return;
            }
            // Writes are serialized with each other, but not with reads.
            lock (SyncWriteRequest)
            {
                string deviceId = ffWriteSpecifier.DeviceCommSettings.Get<string>("DeviceId", null);
                FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatWriteRequest(deviceId, ffWriteParamRequest.ObjectIndex, ffWriteParamRequest.SubIndex, ffWriteParamRequest.RequestData));

                // The same 16-bit index and 8-bit subindex truncation as the read path.
                // RequestData is passed through as given.
                WriteSpecifier writeSpecifier = new WriteSpecifier(deviceId,
                    (ushort)ffWriteParamRequest.ObjectIndex,
                    (byte)ffWriteParamRequest.SubIndex,
                    ffWriteParamRequest.RequestData,
                    VfdEnum.Active);
                WriteParamResult response = _ffLib.WriteParameter(writeSpecifier);

                // Unlike the read path, the success log entry is written even when the response
                // has no data.
                if (response.FfLibStatus == FflibErrorCodes.Ok)
                {
                    ffWriteSpecifier.FfCompletionState = HsiRequestCompletion.RequestSuccess;
                    if (response.ResponseData.Length > 0)
                    {
                        ffWriteSpecifier.ResponseBytes = new byte[response.ResponseData.Length];
                        response.ResponseData.CopyTo(ffWriteSpecifier.ResponseBytes, 0);
                    }
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatSuccessfulWriteResponse(deviceId));
                }
                else if (response.FfLibStatus == FflibErrorCodes.ResponseError)
                {
                    // A device-side error is reported as RequestSuccess with the error codes
                    // attached. Only library-level failures mark RequestFailure and throw.
                    ffWriteSpecifier.FfCompletionState = HsiRequestCompletion.RequestSuccess;
                    ffWriteSpecifier.ErrorClass = response.CnfErrorResponse.ErrorClass;
                    ffWriteSpecifier.ErrorCode = response.CnfErrorResponse.ErrorCode;
                    if (response.CnfErrorResponse.HaveAdditionalCode)
                        ffWriteSpecifier.AddCode = (byte)response.CnfErrorResponse.AdditionalCode;
                    if (response.ResponseData.Length > 0)
                    {
                        ffWriteSpecifier.ResponseBytes = new byte[response.ResponseData.Length];
                        response.ResponseData.CopyTo(ffWriteSpecifier.ResponseBytes, 0);
                    }
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatFmsError(deviceId, ffWriteSpecifier));
                }
                else
                {
                    ffWriteSpecifier.FfCompletionState = HsiRequestCompletion.RequestFailure;
                    var descr = $"FFLib encountered an error. Code {response.FfLibStatus} : {response.FfLibStatusString} Error type: {response.FfLibStatusType} during write of index {ffWriteParamRequest.ObjectIndex}";
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, descr);
                    // DisconnectCheck runs before the throw, so an offline status on a write
                    // still raises HostDisconnect.
                    DisconnectCheck(response, deviceId);
                    throw new StatusException(new Status(0, StatusType.Error), descr);
                }
                // Check for disconnect
                DisconnectCheck(response, deviceId);
            }
        }

        /// <summary>
        /// Get OD request implementation on the host side: the object description the device gives
        /// for index 0 of its function block VFD (FfGetOdRequest names no index).
        /// </summary>
        /// <param name="ffGetOdSpecifier">Get OD specifier</param>
        protected override void HostGetOdRequest(FfHostSpecifier ffGetOdSpecifier)
        {
            if (ffGetOdSpecifier == null)
            {
                throw new ArgumentNullException("ffGetOdSpecifier");
            }
            if (ffGetOdSpecifier.DeviceCommSettings == null)
            {
                throw new ArgumentNullException("ffGetOdSpecifier.DeviceCommSettings");
            }
            if (!Initialized)
            {
                ffGetOdSpecifier.FfCompletionState = HsiRequestCompletion.RequestFailure;
                _logger.Log(new LogEntry("HostGetOdRequest Error (Not Initialized)", new List<string>(), null, TraceEventType.Error));
                return;
            }
            lock (SyncReadRequest)
            {
                string deviceId = ffGetOdSpecifier.DeviceCommSettings.Get<string>("DeviceId", null);
                const ushort odIndex = 0;
                FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatGetOdRequest(deviceId, odIndex));

                GetOdResult response = _ffLib.GetOd(new GetOdSpecifier(deviceId, odIndex, VfdEnum.Active));

                if (response.FfLibStatus == FflibErrorCodes.Ok)
                {
                    ffGetOdSpecifier.FfCompletionState = HsiRequestCompletion.RequestSuccess;
                    ffGetOdSpecifier.ResponseBytes = new byte[response.ResponseData.Length];
                    response.ResponseData.CopyTo(ffGetOdSpecifier.ResponseBytes, 0);
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatSuccessfulGetOdResponse(deviceId, ffGetOdSpecifier.ResponseBytes));
                }
                else if (response.FfLibStatus == FflibErrorCodes.ResponseError)
                {
                    ffGetOdSpecifier.FfCompletionState = HsiRequestCompletion.RequestSuccess;
                    ffGetOdSpecifier.ErrorClass = response.CnfErrorResponse.ErrorClass;
                    ffGetOdSpecifier.ErrorCode = response.CnfErrorResponse.ErrorCode;
                    if (response.CnfErrorResponse.HaveAdditionalCode)
                        ffGetOdSpecifier.AddCode = (byte)response.CnfErrorResponse.AdditionalCode;
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, FfLoggingFormatter.FormatFmsError(deviceId, ffGetOdSpecifier));
                }
                else
                {
                    ffGetOdSpecifier.FfCompletionState = HsiRequestCompletion.RequestFailure;
                    var descr = $"FFLib encountered an error. {response.FfLibStatus} : {response.FfLibStatusString} Error type: {response.FfLibStatusType} during get OD of index {odIndex}";
                    FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, descr);
                    throw new StatusException(new Status(0, StatusType.Error), descr);
                }
            }
        }

        /// <summary>
        /// Writes data to the Link master's schedule
        /// </summary>
        /// <param name="writeFbScheduleSpecifier">Specifier</param>
        public WriteParamResult WriteFbSchedule(WriteFbScheduleSpecifier writeFbScheduleSpecifier)
        {
            // Pass-through methods from here on do no argument checks unless shown; null handling
            // is left to the library.
            return _ffLib.WriteFbSchedule(writeFbScheduleSpecifier);
        }

        /// <summary>
        /// Writes Primary Link Master Flag
        /// </summary>
        /// <param name="writePrimaryLinkMasterFlagSpecifier">Specifier</param>
        public WriteParamResult WritePrimaryLinkMasterFlag(WritePrimaryLinkMasterFlagSpecifier writePrimaryLinkMasterFlagSpecifier)
        {
            return _ffLib.WritePrimaryLinkMasterFlag(writePrimaryLinkMasterFlagSpecifier);
        }

        /// <summary>
        /// Ffhost library call for functions and parameters that allow for the setting of the Max Polling Address Range
        /// </summary>
        /// <returns>Result of setting max polling address range</returns>
        public WriteParamResult SetMaxPollingAddressRange()
        {
            // The range values are fixed here. Callers cannot change them through this method.
            SetPollingRangeSpecifier specifier = new SetPollingRangeSpecifier(0x50, 0x00, 0x10);
            return _ffLib.SetPollingAddressRange(specifier);
        }
        #endregion // Comm Controller FF Stk HSI Interface - Method Needed by the Comm Controller


        #region Comm Controller FF Stk HSI Interface - Methods called by the Comm Controller to exercise device
        
        /// <summary>
        /// This method is used to write the data required to starts or stops the function block background
        /// read task callback initiated by Ffhost.
        /// </summary>
        /// <param name="fbBackgroundReadTaskScheduleSpecifier">The specifier.</param>
        /// <returns>
        /// Error code result of the request
        /// </returns>
        public FflibErrorCodes FbBackgroundReadTask(StartStopFunctionBlockBackgroundReadTaskScheduleSpecifier fbBackgroundReadTaskScheduleSpecifier)
        {
            if (fbBackgroundReadTaskScheduleSpecifier == null)
            {
                throw new ArgumentNullException("fbBackgroundReadTaskScheduleSpecifier");
            }
            return _ffLib.StartStopFunctionBlockBackgroundReadTask(fbBackgroundReadTaskScheduleSpecifier);
        }

        /// <summary>
        /// FfHost library call to allow the getting of a device's upload state
        /// </summary>
        /// <param name="getDeviceUploadStateSpecifier">Specifier</param>
        public GetDeviceUploadStateResult GetDeviceUploadState(GetDeviceUploadStateSpecifier getDeviceUploadStateSpecifier)
        {
            if (getDeviceUploadStateSpecifier == null)
            {
                throw new ArgumentNullException("getDeviceUploadStateSpecifier");
            }
            return _ffLib.GetDeviceUploadState(getDeviceUploadStateSpecifier);
        }

        /// <summary>
        /// FfHost library call to write device boot class data
        /// </summary>
        /// <param name="writeDeviceBootClassSpecifier">The specifier.</param>
        public WriteParamResult WriteDeviceBootClass(WriteDeviceBootClassSpecifier writeDeviceBootClassSpecifier)
        {
            if (writeDeviceBootClassSpecifier == null)
            {
                throw new ArgumentNullException("writeDeviceBootClassSpecifier");
            }
            return _ffLib.WriteDeviceBootClass(writeDeviceBootClassSpecifier);
        }

        /// <summary>
        /// FfHost library call to restart the device
        /// </summary>
        /// <param name="restartDeviceSpecifier">Specifier</param>
        public WriteParamResult RestartDevice(RestartDeviceSpecifier restartDeviceSpecifier)
        {
            if (restartDeviceSpecifier == null)
            {
                throw new ArgumentNullException("restartDeviceSpecifier");
            }
            return _ffLib.RestartDevice(restartDeviceSpecifier);
        }

        /// <summary>
        /// This method requests Ffhost to return the host identification information.
        /// </summary>
        /// <returns>
        /// A <see cref="HostInfoResults"/> containing the Host Information
        /// </returns>
        public HostInfoResults GetHostInfo()
        {
            return _ffLib.GetHostInfo();
        }

        #region The Following Methods are not currently exercised by the FF Comm Controller

        /// <summary>
        /// This method is used to send a request to find the base MIB OD index of a device.
        /// With the base MIB index, you can use it to calculate specific MIB OD indexes.
        /// </summary>
        /// <returns></returns>
        public LinkMasterCapabilityResult ReadLinkMasterCapability(string deviceId)
        {
            // The MIB index lookup is the only call made; no parameter is read here.
            GetMibOdIndexResult mibIndexResult = _ffLib.GetMibOdIndex(new GetMibOdIndexSpecifier(deviceId, MibStandardIndexesEnum.LinkMasterCapability));

            // A lookup failure is logged but not thrown. The result still carries the status, so
            // callers must inspect FfLibStatus before trusting BaseOdIndex.
            if (mibIndexResult.FfLibStatus != FflibErrorCodes.Ok)
            {
                // unable to get MIB OD Index
                var strData = string.Format("FFLib Get MibOd Index error. Status {0} : {1} Error type: {2}",
                    mibIndexResult.FfLibStatus, mibIndexResult.FfLibStatusString, mibIndexResult.FfLibStatusType);
                _logger.Log(new LogEntry("Get MibOd Index Error", new List<string> { strData }, null, TraceEventType.Error));
                // Do not return error - this result (link master: yes/no) is very handy when working with FFM3 handhelds -
                // it is a bit of information that could be used 
            }
            return new LinkMasterCapabilityResult(mibIndexResult.BaseOdIndex, mibIndexResult.FfLibStatus, mibIndexResult.FfLibStatusString);
        }

        /// <summary>
        /// This method is used to read the device's boot-up class.
        /// </summary>
        /// <returns></returns>
        public BootFunctionalClassResult ReadBootFunctionalClass(string deviceId)
        {
            // The default used when the lookup or the read fails, or when the response is too
            // short.
            DeviceBootFunctionalClassEnum bootFunctionalClassValue = DeviceBootFunctionalClassEnum.Microcontroller;
            // Get MIB OD index
            GetMibOdIndexResult mibIndexResult = _ffLib.GetMibOdIndex(new GetMibOdIndexSpecifier(deviceId, MibStandardIndexesEnum.DlmeVfdInformation));

            // On a failed index lookup, returns an empty byte array rather than null, together
            // with the lookup status.
            if (mibIndexResult.FfLibStatus != FflibErrorCodes.Ok)
            {
                // unable to get MIB OD Index
                return new BootFunctionalClassResult(new byte[0], mibIndexResult.FfLibStatus, mibIndexResult.FfLibStatusString, bootFunctionalClassValue);
            }
            // Read boot-up class
            ReadSpecifier readSpecifier = new ReadSpecifier(deviceId, mibIndexResult.BaseOdIndex, 0,
                VfdEnum.Device);
            ResponseDataResult readResult = _ffLib.ReadParameter(readSpecifier);

            // The class is read only from a response of at least 7 bytes, even though only byte 2
            // is used. A 3 to 6 byte response keeps the default.
            if ((readResult.FfLibStatus == FflibErrorCodes.Ok) && (readResult.ResponseData.Length >= 7))
            {
                // The byte is cast to the enum without a check, so a value with no defined member
                // passes through as a number.
                bootFunctionalClassValue = (DeviceBootFunctionalClassEnum)(readResult.ResponseData[2]);
            }
            // The raw data and the read status are returned whether or not the class was decoded.
            return new BootFunctionalClassResult(readResult.ResponseData, readResult.FfLibStatus, readResult.FfLibStatusString, bootFunctionalClassValue);
        }

        /// <summary>
        /// Gets the localized ff error string.
        /// </summary>
        /// <param name="errorCode"> Error code</param>
        /// <returns>
        /// Localized error text
        /// </returns>
        public string GetLocalizedFfErrorString(Enum errorCode)
        {
            // Dispatches on the runtime enum type. Any other type, or null, falls through to the
            // fixed fallback text.
            if (errorCode is FflibErrorCodes)
            {
                return _ffLib.GetFfLibErrorString((FflibErrorCodes)errorCode);
            }
            if (errorCode is SerialCommErrorCodes)
            {
                return _ffLib.GetSerialCommErrorString((SerialCommErrorCodes)errorCode);
            }
            if (errorCode is FflibSystemManagementReasonCode)
            {
                return _ffLib.GetSmErrorString((FflibSystemManagementReasonCode)errorCode);
            }
            return "unknown error code type";
        }

        /// <summary>
        /// Gets the fms error string.
        /// </summary>
        /// <param name="errorClass"> The error class.</param>
        /// <param name="errorCode"> The error code.</param>
        /// <param name="additionalCode"> The additional code.</param>
        /// <returns></returns>
        public string GetFmsErrorString(byte errorClass, byte errorCode, byte additionalCode)
        {
            return _ffLib.GetFmsErrorString(errorClass, errorCode, additionalCode);
        }
        /// <summary>
        /// Ffhost library call to perform detection as to whether or a specific SM has PartialXfer flagged in its SM_RetryRequestStatus.
        /// </summary>
        /// <returns>Results of perform the isPending test.</returns>
        public IsSmRequestPendingResult IsSmRequestPending(IsSmPendingRequestSpecifier isSmPendingRequestSpecifier)
        {
            return _ffLib.IsSmRequestPending(isSmPendingRequestSpecifier);
        }

        #endregion

        #endregion // Comm Controller FF Stk HSI Interface - Methods called by the Comm Controller 

        #endregion // Comm Controller FFStkIF Interface - services supplied by the FF Communication plug in  (IFfCommHost interface)

        #region Identify Request

        /// <summary>
        /// This is used to call the appropriate identify call tot he FCT vs. FF Device Services when the FF Communication plugin is
        /// used with the comm controller.
        /// </summary>
        /// <param name="identifyRequest"></param>
        protected override void HostIdentifyRequest(FfIdentifyHostSpecifier identifyRequest)
        {
            // Identify requests are serialized with each other only, independent of the read and
            // write locks.
            lock (SyncIdentifyRequest)
            {
                // An empty HostPath is treated as a connectivity probe: success only means the
                // host is initialized, and no device is queried. A null HostPath does not match
                // here.
                if (identifyRequest.HostPath == string.Empty)
                {
                    identifyRequest.FfCompletionState = Initialized ? HsiRequestCompletion.RequestSuccess : HsiRequestCompletion.RequestFailure;
                    return;
                }
                if (Initialized)
                {
                    // The device is looked up by the path on the nested device specifier, not by
                    // identifyRequest.HostPath, which was checked above.
                    DeviceInfoResult response = _ffLib.GetDeviceInfo(new DeviceInfoSpecifier(identifyRequest.FfIdentifyDeviceSpecifier.HostPath));
                    if (response.FfLibStatus == FflibErrorCodes.Ok)
                    {
                        // Manufacturer, type and revision are copied only on success. On failure
                        // they keep their prior values.
                        identifyRequest.FfCompletionState = HsiRequestCompletion.RequestSuccess;
                        identifyRequest.ManufacturerId = response.ManufacturerId;
                        identifyRequest.DeviceType = response.DeviceType;
                        identifyRequest.DeviceRev = response.DeviceRev;
                    }
                    else
                    {
                        identifyRequest.FfCompletionState = HsiRequestCompletion.RequestFailure;
                        var strData = $"FFLib Identify error. Status {response.FfLibStatus} : {response.FfLibStatusString} Error type: {response.FfLibStatusType}";
                        _logger.Log(new LogEntry("Identify Request Error", new List<string> { strData }, null, TraceEventType.Error));
                    }
                }
                else
                {
                    identifyRequest.FfCompletionState = HsiRequestCompletion.RequestFailure;
                    _logger.Log(new LogEntry("Identify Request Error (Not Initialized)", new List<string>(), null, TraceEventType.Error));
                }
            }
        }

        #endregion Identify Request

        #region FFStackIf Interface - Initialize
        /// <summary>
        /// Called when the host is initialized via the comm controller - make the calls to FF stack at this point that were delayed until the webservice host
        /// connects with the client giving us its port number, comm settings, communication comm controller comport numbers
        /// </summary>
        /// <param name="configuration">Hsi configuration</param>
        protected override void HostInitialize(IHsiConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            // Any failure during setup is rewrapped as an initialization StatusException with the
            // original exception kept as inner.
            try
            {
                // Guarded so repeat calls do nothing. Subscribing twice would deliver every
                // library event twice.
                if (!Initialized)
                {
                    // Logging settings must be in place before Initialize, so the logger starts
                    // with the configured folder and enabled state.
                    FieldDeviceDiagnosticLogging.CommLoggingEnabled = configuration.Get<Boolean>(CommLoggingEnabled,
                        false);
                    FieldDeviceDiagnosticLogging.DiagnosticLoggingFolder =
                        configuration.Get<string>(DiagnosticLoggingFolder, string.Empty);

                    FieldDeviceDiagnosticLogging.Initialize(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus);

                    // Missing keys default to node address 0 and an empty tag and id.
                    _trexNodeAddress = configuration.Get<byte>(HandheldNodeAddress, 0);
                    _trexHostTag = configuration.Get<string>(HandheldPdTag, "");
                    _trexDeviceId = configuration.Get<string>(HandheldDeviceId, "");

                    // Handlers are attached before the library's Initialize, so events raised
                    // while it starts up are not missed.
                    _ffLib.EhHostUploadComplete += OnHostUploadComplete;
                    _ffLib.EhHostUploadAborted += OnHostUploadAborted;
                    _ffLib.EhNewLasEvent += OnNewLasEvent;
                    _ffLib.EhNewLiveList += OnNewLiveList;
                    _ffLib.EhNewNodeEvent += OnNewNodeEvent;
                    _ffLib.EhDeviceUploadComplete += OnDeviceUploadComplete;
                    _ffLib.EhDeviceUploadAborted += OnDeviceUploadAborted;
                    _ffLib.EhSystemManagementError += OnSystemManagementError;
                    _ffLib.EBlockStaticDataChanged += OnBlockStaticDataChanged;
                    _ffLib.EBlockStaticDataChangedAndReread += OnBlockStaticDataChangedAndReread;
                    _ffLib.EhNewUploadState += OnNewUploadState;

                    InitializeSpecifier initSpecifier = new InitializeSpecifier(_trexNodeAddress, _trexHostTag,
                        _trexDeviceId);
                    // Initialized becomes true only after Initialize returns. If anything above
                    // throws, it stays false, and the handlers are detached again below.
                    _ffLib.Initialize(initSpecifier);
                    Initialized = true;
                }
            }
            catch (Exception ex)
            {
                DetachHandlers();
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.FFHSIIntializationFFStackFailure, StatusType.Error), "Exception while initializing Trex FF Comm.", ex);
            }
        }

        /// <summary>
        /// The library's handlers for bus events only forward to the matching Publish method, which
        /// queues the app handlers on the thread pool.
        /// </summary>
        private void OnNewUploadState(object sender, EventNewUploadStateSpecifier e)
        {
            PublishNewUploadState(e);
        }

        private void OnBlockStaticDataChangedAndReread(object sender, EventNewBlockStaticRevSpecifier e)
        {
            PublishBlockStaticDataChangedAndReread(e);
        }

        private void OnBlockStaticDataChanged(object sender, EventNewBlockStaticRevSpecifier e)
        {
            PublishBlockStaticDataChanged(e);
        }

        /// <summary>
        /// Publishes the HostDisconnect message
        /// </summary>
        /// <param name="hostDisconnectResult">HostDisconnectResult</param>
        protected virtual void PublishHostDisconnect(HostDisconnectResult hostDisconnectResult)
        {
            // A null argument throws on the thread that called DisconnectCheck, which is inside
            // the request lock.
            if (hostDisconnectResult == null)
            {
                throw new ArgumentNullException("hostDisconnectResult");
            }
            // The delegate is copied first, so a subscriber leaving between the null test and the
            // call cannot cause a null invoke.
            var handler = HostDisconnect;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(hostDisconnectResult));
        }

        private void OnSystemManagementError(object sender, EventSystemManagementErrorSpecifier e)
        {
            PublishSystemManagementError(e);
        }

        /// <summary>
        /// The abort is logged here before it is forwarded. Device upload completion is forwarded
        /// without logging.
        /// </summary>
        private void OnDeviceUploadAborted(object sender, EventDeviceUploadAbortedSpecifier e)
        {
            var strData = string.Format("Device upload aborted for DeviceId: {0} FF Lib Error: {1}",
                e.StrDeviceId, e.FfLibErrorString);
            _logger.Log(new LogEntry("Device Upload Aborted", new List<string> { strData }, null, TraceEventType.Error));
            PublishDeviceUploadAborted(e);
        }

        private void OnDeviceUploadComplete(object sender, EventDeviceUploadCompleteSpecifier e)
        {
            PublishDeviceUploadComplete(e);
        }

        private void OnNewNodeEvent(object sender, EventNewNodeSpecifier e)
        {
            PublishNewNode(e);
        }

        private void OnNewLiveList(object sender, EventEmpty e)
        {
            PublishNewLiveList();
        }

        private void OnNewLasEvent(object sender, EventNewLasSpecifier e)
        {
            PublishNewLas(e);
        }

        /// <summary>
        /// A host upload abort is only logged. No app event is raised, and the upload-complete wait
        /// handle is not signalled.
        /// </summary>
        private void OnHostUploadAborted(object sender, EventHostUploadAbortedSpecifier e)
        {
            var strData = string.Format("FF Host upload aborted.  FF Lib Error Code: {0} FF Lib Error: {1}",
                e.FflibErrorCode, e.SFfLibErrorString);
            _logger.Log(new LogEntry("FF Host Upload Aborted", new List<string> { strData }, null, TraceEventType.Error));
        }

        /// <summary>
        /// Completion is only signalled on the static wait handle. No app event is raised.
        /// </summary>
        private void OnHostUploadComplete(object sender, EventEmpty e)
        {
            FfHostUploadCallbackCompletedEvent.Set();
        }
        #endregion

        /// <summary>
        /// Detaches the FF library handlers that HostInitialize attaches.
        /// </summary>
        private void DetachHandlers()
        {
            _ffLib.EhHostUploadComplete -= OnHostUploadComplete;
            _ffLib.EhHostUploadAborted -= OnHostUploadAborted;
            _ffLib.EhNewLasEvent -= OnNewLasEvent;
            _ffLib.EhNewLiveList -= OnNewLiveList;
            _ffLib.EhNewNodeEvent -= OnNewNodeEvent;
            _ffLib.EhDeviceUploadComplete -= OnDeviceUploadComplete;
            _ffLib.EhDeviceUploadAborted -= OnDeviceUploadAborted;
            _ffLib.EhSystemManagementError -= OnSystemManagementError;
            _ffLib.EBlockStaticDataChanged  -= OnBlockStaticDataChanged;
            _ffLib.EBlockStaticDataChangedAndReread -= OnBlockStaticDataChangedAndReread;
            _ffLib.EhNewUploadState -= OnNewUploadState;
        }

        #region FFStackIf Interface - Shutdown

        /// <summary>
        /// Shutdown the Trex FF Comm.
        /// </summary>
        protected override void HostShutdown()
        {
            // Unsubscribes the same handlers HostInitialize attached. Initialized is not reset, so
            // a later HostInitialize will not resubscribe them.
            DetachHandlers();
            _ffLib.Shutdown();

            Trace.WriteLine("Trex FF communications shutdown completed successfully");
            FieldDeviceDiagnosticLogging.Log(FieldDeviceDiagnosticLogging.LoggingProtocol.Fieldbus, "Trex FF Comm Logging Completed");
             // ShutdownCompleted is queued to the thread pool, so listeners may run after this
             // method has returned.
             OnShutdownCompleted();
        }
        #endregion

        #region ITrexFFcomm interface implementation

        /// <summary>
        /// gets the device management frequency device list from the device services
        /// </summary>
        /// <returns> returns the device list for management event</returns>
        public LiveListResult GetLiveList()
        {
            return _ffLib.GetLiveList();
        }

        /// <summary>
        /// services call - UI call method wrapper for device services
        /// </summary>
        /// <param name="blockListSpecifier"> blocklist specifier</param>
        /// <returns></returns>
        public BlockListResult GetBlockList(BlockListSpecifier blockListSpecifier)
        {
            if (blockListSpecifier == null)
            {
                throw new ArgumentNullException("blockListSpecifier");
            }
            return _ffLib.GetBlockList(blockListSpecifier);
        }

        /// <summary>
        /// services call - UI call method wrapper for device services
        /// </summary>
        /// <param name="setDeviceAddressSpecifier"> device specifier</param>
        /// <returns></returns>
        public FflibErrorCodes SetDeviceAddress(SetDeviceAddressSpecifier setDeviceAddressSpecifier)
        {
            if (setDeviceAddressSpecifier == null)
            {
                throw new ArgumentNullException("setDeviceAddressSpecifier");
            }
            return _ffLib.SetDeviceAddress(setDeviceAddressSpecifier);
        }

        /// <summary>
        /// services call - UI call method wrapper for device services
        /// </summary>
        /// <param name="setDeviceTagSpecifier"> device specifier</param>
        /// <returns></returns>
        public FflibErrorCodes SetDeviceTag(SetDeviceTagSpecifier setDeviceTagSpecifier)
        {
            if (setDeviceTagSpecifier == null)
            {
                throw new ArgumentNullException("setDeviceTagSpecifier");
            }
            return _ffLib.SetDeviceTag(setDeviceTagSpecifier);
        }

        #endregion

        #region Event Framework - Relates to Ff comm framework events

        /// <summary>
        /// Publishes the new live list event
        /// </summary>
        protected virtual void PublishNewLiveList()
        {
            // The live list is fetched on the pool thread when the handler runs, not when the
            // library signalled. It can therefore be newer than the event that caused it.
            var handler = NewLiveList;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(_ffLib.GetLiveList()));
        }

        /// <summary>
        /// Publishes the new node found event
        /// </summary>
        /// <param name="newNodeInfo">NewNodeSpecifier input specifier</param> 
        protected virtual void PublishNewNode(EventNewNodeSpecifier newNodeInfo)
        {
            if (newNodeInfo == null)
            {
                throw new ArgumentNullException("newNodeInfo");
            }
            var handler = NewNode;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(newNodeInfo));
        }

        /// <summary>
        /// Publishes the device upload complete event to the appdata listener
        /// </summary>
        /// <param name="uploadComplete">EventDeviceUploadCompleteSpecifier is the uploadComplete input specifier</param>
        protected virtual void PublishDeviceUploadComplete(EventDeviceUploadCompleteSpecifier uploadComplete)
        {
            if (uploadComplete == null)
            {
                throw new ArgumentNullException("uploadComplete");
            }
            var handler = DeviceUploadComplete;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(uploadComplete));
        }

        /// <summary>
        /// Publishes the device upload aborted event to the appdata listener
        /// </summary>
        /// <param name="uploadAborted"> s the uploadCompleteSpecifier input</param>
        protected virtual void PublishDeviceUploadAborted(EventDeviceUploadAbortedSpecifier uploadAborted)
        {
            if (uploadAborted == null)
            {
                throw new ArgumentNullException("uploadAborted");
            }
            var handler = DeviceUploadAborted;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(uploadAborted));
        }

        /// <summary>
        /// Publishes the System Management error event
        /// </summary>
        /// <param name="systemManagementError">EventSystemManagementErrorSpecifier input specifier</param>
        protected virtual void PublishSystemManagementError(EventSystemManagementErrorSpecifier systemManagementError)
        {
            if (systemManagementError == null)
            {
                throw new ArgumentNullException("systemManagementError");
            }
            var handler = SystemManagementError;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(systemManagementError));
        }

        /// <summary>
        /// Publishes the new LAS event
        /// </summary>
        /// <param name="newLas">EventNewLasSpecifier input specifier</param>
        protected virtual void PublishNewLas(EventNewLasSpecifier newLas)
        {
            if (newLas == null)
            {
                throw new ArgumentNullException("newLas");
            }
            var handler = NewLas;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(newLas));
        }

        /// <summary>
        /// Publishes the block static data changed. 
        /// </summary>
        /// <param name="newBlockStaticRevSpecifier"></param>
        protected virtual void PublishBlockStaticDataChanged(EventNewBlockStaticRevSpecifier newBlockStaticRevSpecifier)
        {
            // Unlike the other publishers, this one does not check for a null argument, so a null
            // specifier reaches the subscribers as given.
            var handler = BlockStaticDataChanged;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(newBlockStaticRevSpecifier));
        }

        /// <summary>
        /// Publishes the block static data changed and reread. 
        /// </summary>
        /// <param name="eventNewBlockStaticRevSpecifier"></param>
        protected virtual void PublishBlockStaticDataChangedAndReread(EventNewBlockStaticRevSpecifier eventNewBlockStaticRevSpecifier)
        {
            var handler = BlockStaticDataChangedAndReread;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(eventNewBlockStaticRevSpecifier));
        }

        /// <summary>
        /// Publishes the new upload state.
        /// </summary>
        /// <param name="newUploadStateSpecifier"></param>
        protected virtual void PublishNewUploadState(EventNewUploadStateSpecifier newUploadStateSpecifier)
        {
            // No null check here either; a null specifier is passed to the handlers as given.
            var handler = NewUploadState;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler(newUploadStateSpecifier));
        }

        /// <summary>
        /// Publishes the ShutdownCompleted message, indicating to the comm controller
        /// that the Trex FF comm software is done with cleaning up and shutting down
        /// </summary>
        protected virtual void OnShutdownCompleted()
        {
            var handler = ShutdownCompleted;
            if (handler != null)
                ThreadPool.QueueUserWorkItem(obj => handler());
        }
        #endregion // Event Framework
    }
}
